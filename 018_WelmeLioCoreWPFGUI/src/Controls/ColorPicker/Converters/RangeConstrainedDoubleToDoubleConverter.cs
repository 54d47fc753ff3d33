/*
 * Lets a text field edit a number through a two-way binding. Values go to the view unchanged, and
 * on the way back typed text is parsed and passed to RangeHelper.Trim together with the Min and
 * Max bounds. Min and Max are dependency properties, defaulting to 0.0 and 1.0, so they can be set
 * or bound in XAML.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WelmeLio.Core.WPFGUI.Controls.ColorPicker.Models;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;
using System.Windows;

namespace WelmeLio.Core.WPFGUI.Controls.ColorPicker.Converters
{
    /// <summary>
    /// Converts a value applying the range constraints defined by the Minimum and Maximum values.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    internal class RangeConstrainedDoubleToDoubleConverter : DependencyObject, IValueConverter
    {
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public static DependencyProperty MinProperty = DependencyProperty.Register(
            "Min", typeof(double), typeof(RangeConstrainedDoubleToDoubleConverter), new PropertyMetadata(0.0));

        public static DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(double), typeof(RangeConstrainedDoubleToDoubleConverter), new PropertyMetadata(1.0));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            double result;
            // Commas become periods and the text is parsed with the invariant culture, so "0,5"
            // and "0.5" both give 0.5.
            if (!double.TryParse(((string)value).Replace(',', '.'), NumberStyles.Float,
                CultureInfo.InvariantCulture, out result))
            {
                // UnsetValue tells the binding not to write the source, so the previous number
                // stays in place.
                return DependencyProperty.UnsetValue;
            }

            return RangeHelper.Trim(result, Min, Max);
        }
    }
}
