/*
 * Multi-value converter that hands all bound values on as one array, for example as a single
 * command parameter. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Converters
{
    public class OpenToMultiConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Clone gives the receiver its own shallow copy of the array rather than the array
            // that was passed in.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
