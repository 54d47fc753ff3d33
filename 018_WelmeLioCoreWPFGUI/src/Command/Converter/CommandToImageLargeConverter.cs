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

            // The name is built from the command's image name, so a missing resource or one that is
            // not a DrawingImage yields null.
            return string.IsNullOrEmpty(strResourceName) ? null : Application.Current.TryFindResource(strResourceName) as DrawingImage;
        }

        public static object FetchIcon(string resourceName)
        {
            // Empty or null name, or a missing resource, yields null.
            return string.IsNullOrEmpty(resourceName) ? null : Application.Current.TryFindResource(resourceName) as DrawingImage;
        }
    }
}
