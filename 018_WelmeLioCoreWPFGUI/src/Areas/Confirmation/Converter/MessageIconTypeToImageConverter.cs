/*
 * Picks the icon drawing for a message dialog. A multi-binding supplies the icon kind and an
 * element, the kind is mapped to a resource key, and the key is looked up from that element. Only
 * the forward direction works, and ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Converter
{
    /// <summary>
    /// Converts a MessageType to an appropriately coloured image
    /// </summary>
    [ValueConversion(typeof(MessageIconType?), typeof(ImageSource))]
    public class MessageIconTypeToImageConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects at least two bound values: the icon kind first and the lookup element second. It
        /// returns null for None, for a first value that is not the enum, and when the element is
        /// null.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DrawingImage drImg = default(DrawingImage);

            MessageIconType? itMessageType = value[0] as MessageIconType?;
            string strResource = string.Empty;

            FrameworkElement objElement = value[1] as FrameworkElement;

            if (itMessageType.HasValue && itMessageType != null)
            {
                switch (itMessageType.Value)
                {
                    case MessageIconType.None:
                        {
                            break;
                        }
                    case MessageIconType.Question:
                        {
                            strResource = "question-small";
                            break;
                        }
                    case MessageIconType.Information:
                        {
                            strResource = "button-info-small";
                            break;
                        }
                    case MessageIconType.Warning:
                        {
                            strResource = "warning-sign-small";
                            break;
                        }
                    case MessageIconType.Error:
                        {
                            strResource = "button-error-small";
                            break;
                        }
                }
            }

            // FindResource throws if the key cannot be found from the element, so each key above
            // must be reachable there. A found resource that is not a DrawingImage gives null.
            if (string.IsNullOrEmpty(strResource) == false)
            {
                drImg = objElement?.FindResource(strResource) as DrawingImage;
            }

            return drImg;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
