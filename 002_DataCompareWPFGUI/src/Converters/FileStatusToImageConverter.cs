/*
 * Turns an ActionState status into the image resource that shows it in the UI. The converter is
 * one-way. It maps each status to a resource key, looks the key up in the application resources
 * and returns the result as an ImageSource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using static WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using System.Windows.Controls;

namespace DataCompare.WPFGUI.Converters
{
    // Converts a status of an item to an icon to show this status
    [ValueConversion(typeof(Status), typeof(string))]
    public class FileStatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The hourglass is the fallback when the value is null or when the status is not one
            // of the listed cases.
            string imageKey = "hourglass-small";

            if(value != null)
            {
                // This is an unboxing cast, so a non-null value that is not a Status throws
                // InvalidCastException.
                Status status = (Status) value;

                switch(status)
                {
                    case Status.Queued:
                    case Status.Executing:
                        imageKey = "hourglass-small";
                        break;

                    // BufferComplete gets its own play icon, separate from both waiting and
                    // finished.
                    case Status.BufferComplete:
                        imageKey = "action-play-filled-small";
                        break;

                    case Status.Complete:
                        imageKey = "button-ok-small";
                        break;

                    // Error and Abandoned share one error icon, so the image cannot tell them
                    // apart.
                    case Status.Error:
                    case Status.Abandoned:
                        imageKey = "button-error-small";
                        break;

                    default:
                        break;
                }

            }

            // FindResource throws when the key is missing from the application resources, so every
            // key above must exist there.
            return (ImageSource)Application.Current.FindResource(imageKey);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back from image to status is not supported; use this converter only in
            // one-way bindings.
            throw new NotSupportedException();
        }
    }
}
