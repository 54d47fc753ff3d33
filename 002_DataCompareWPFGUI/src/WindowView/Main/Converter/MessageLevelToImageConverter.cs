/*
 * Maps a message level to a small DrawingImage from the application resources, with one icon key
 * per level. Inputs that are not a MessageLevel, or a level the switch does not cover, produce
 * null and no resource lookup.
 */
using System;
using System.Globalization;
using DataCompare.Engine.Actions.Shared.Constant;
using System.Windows.Data;
using System.Windows.Media;

namespace DataCompare.WPFGUI.WindowView.Main.Converter
{
    /// <summary>
    /// Fetches the image for a message level
    /// </summary>
    [ValueConversion(typeof(MessageLevel?), typeof(ImageSource))]
    public class MessageLevelToImageConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resultImage = default(DrawingImage);

            var level = value as MessageLevel?;
            var resourceName = string.Empty;
            if (level.HasValue)
            {
                switch (level.Value)
                {
                    case MessageLevel.Information:
                        resourceName = "button-info-small";
                        break;
                    case MessageLevel.Success:
                        resourceName = "button-ok-small";
                        break;
                    case MessageLevel.Warning:
                        resourceName = "warning-sign-small";
                        break;
                    case MessageLevel.Error:
                        resourceName = "button-error-small";
                        break;
                }
            }
            // FindResource throws when a key is missing, so only a non-empty name is looked up.
            // Every name in the switch must exist as a resource.
            if (!string.IsNullOrEmpty(resourceName))
            {
                // The as-cast returns null if the resource exists but is not a DrawingImage.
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
