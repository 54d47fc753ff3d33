using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;

namespace WelmeLio.Core.WPFGUI.Areas.MIME.Converters
{
    /// <summary>
    /// Converts a <see cref="MIMEType"/> to match the appropriate image for that
    /// </summary>
    [ValueConversion(typeof(MIMEType) , typeof(string))]
    public class MIMETypeToImageConverter : IValueConverter
    {
        #region Implementation of IValueConverter
        /// <summary>Converts a value.</summary>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not a MIMEType keeps this question-mark icon, so the
            // binding still receives an image.
            var resource = "imageQuestion";
            if (value is MIMEType type)
            {
                switch (type.MainType)
                {
                        case MIMETypes.Application:
                            // Application types split on IsScript: scripts share the text icon,
                            // and any other application type gets the program icon.
                            resource = type.IsScript() ? "imageText" : "imageWindowExplorer";
                            break;
                        case MIMETypes.Audio:
                            resource = "imageMusic";
                            break;
                        // Fonts fall through to share the image icon.
                        case MIMETypes.Font:
                        case MIMETypes.Image:
                            resource = "imagePhotoLandscape";
                            break;
                        case MIMETypes.Text:
                            resource = "imageText";
                            break;
                        case MIMETypes.Video:
                            resource = "imageFilm";
                            break;
                        // These types are listed so they take the question-mark icon, the same as
                        // any type not named here.
                        case MIMETypes.Message:
                        case MIMETypes.X_Conference:
                        case MIMETypes.XtypeMultipart:
                        case MIMETypes.Unknown:
                        default:
                            resource = "imageQuestion";
                            break;
                }
            }
            // FindResource throws when the key is not found in the application's resources, so
            // every key used here must be defined there, each as an ImageSource for the cast.
            return (ImageSource) Application.Current.FindResource(resource);
        }

        /// <summary>Converts a value.</summary>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; converting an icon back to a MIME type is
            // refused.
            throw new NotSupportedException();
        }
        #endregion
    }
}
