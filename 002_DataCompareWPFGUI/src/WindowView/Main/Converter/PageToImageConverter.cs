/*
 * Picks a small icon for a center page: the home icon for a start page and the compare icon for a
 * compare page. Any other value yields null without a resource lookup.
 */
using System;
using System.Globalization;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using System.Windows.Data;
using System.Windows.Media;

namespace DataCompare.WPFGUI.WindowView.Main.Converter
{
    /// <summary>
    /// Binds the corresponding image for the page type
    /// </summary>
    [ValueConversion(typeof(IPage), typeof(ImageSource))]
    public class PageToImageConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resultImage = default(DrawingImage);

            var resourceName = string.Empty;
            if (value is IPageStart)
            {
                resourceName = "home-small";
            }

            // This check runs after the start-page check, so a page that implements both
            // interfaces gets the compare icon.
            if (value is IPageCompare)
            {
                resourceName = "file-compare-by-content-small";
            }

            if (!string.IsNullOrEmpty(resourceName))
            {
                resultImage = System.Windows.Application.Current.FindResource(resourceName) as DrawingImage;
            }

            return resultImage;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
