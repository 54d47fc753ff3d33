using WelmeLio.Core.WPFGUI.Command.Helper;
using WelmeLio.Core.WPFGUI.Command.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Command.Converter
{
    /// <summary>
    /// Converts a RoutedCommand to a large image from Global resources.
    /// </summary>
    [ValueConversion(typeof(RoutedVALMEMEXCommand), typeof(ImageSource))]
    public class CommandToImageLargeConverter : IValueConverter
    {
        /// <summary>
        /// Resolves the resource name here and passes a string, which selects the string overload
        /// of FetchIcon. A non-command value goes through as null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return FetchIcon(CommandHelper.GetImageName(value as RoutedCommand, false));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static object FetchIcon(RoutedCommand command)
        {
            string strResourceName = CommandHelper.GetImageName(command, false);

            // FindResource throws when the named resource is missing. A resource that is not a
            // DrawingImage yields null.
            return string.IsNullOrEmpty(strResourceName) ? null : Application.Current.FindResource(strResourceName) as DrawingImage;
        }

        public static object FetchIcon(string resourceName)
        {
            // Empty or null name yields null. A missing resource throws rather than returning
            // null.
            return string.IsNullOrEmpty(resourceName) ? null : Application.Current.FindResource(resourceName) as DrawingImage;
        }
    }
}
