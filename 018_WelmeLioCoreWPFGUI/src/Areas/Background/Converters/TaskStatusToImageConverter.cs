/*
 * Maps a tracker Status to an image looked up by resource key in the application's resources, for
 * use in one-way bindings; converting back always throws NotSupportedException.
 */
using static WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelmeLio.Core.WPFGUI.Areas.Background.Converters
{
    /// <summary>
    /// Converts a task status into a status indicator image.
    /// </summary>
    [ValueConversion(typeof(Status), typeof(System.Windows.Media.ImageSource))]
    public class TaskStatusToImageConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Fallback key, kept when the value is null or is a Status that none of the cases
            // below match.
            var strResourceName = "action-play-pause-filled-large";
            if (value != null)
            {
                // The unboxing cast needs a boxed Status or its underlying integer type; any other
                // type throws here.
                switch ((Status)value)
                {
                    case Status.Queued:
                        strResourceName = "action-play-filled-large";
                        break;

                    case Status.Complete:
                        strResourceName = "button-ok-large";
                        break;

                    case Status.Abandoned:
                        strResourceName = "warning-sign-large";
                        break;

                    case Status.Error:
                        strResourceName = "button-error-large";
                        break;
                }
            }

            // FindResource searches the application resources and throws when the key is absent,
            // so every key used above must be defined there.
            return (System.Windows.Media.ImageSource)Application.Current.FindResource(strResourceName);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
