/*
 * Formats a double font size as text with at most two decimals and parses the text back, showing
 * any non-double value as empty text.
 */
using System;
using System.Windows.Data;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseFont.Converter
{
    public class FontSizeToDoubleConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double d)
            {
                return d.ToString("0.##");
            }

            return string.Empty;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string str && !string.IsNullOrEmpty(str))
            {
                // double.TryParse uses the current thread culture here; empty or unparseable text
                // yields a boxed int 0 rather than a double.
                if (double.TryParse(str, out var d))
                {
                    return d;
                }
            }

            return 0;
        }
    }
}
