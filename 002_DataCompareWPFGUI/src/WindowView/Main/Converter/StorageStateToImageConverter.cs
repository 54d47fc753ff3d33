/*
 * Shows a small icon for a document's storage state: a save icon for Save and SaveAs, and a
 * warning icon for SavedError. NoState, AutoSave, null and non-StorageState values produce null.
 */
using System;
using System.Globalization;
using DataCompare.Engine.Document.Constant;
using System.Windows.Data;
using System.Windows.Media;

namespace DataCompare.WPFGUI.WindowView.Main.Converter
{
    /// <summary>
    /// Fetches the image for a storage state
    /// </summary>
    [ValueConversion(typeof(StorageState?), typeof(ImageSource))]
    public class StorageStateToImageConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resultImage = default(DrawingImage);

            var state = value as StorageState?;
            var resourceName = string.Empty;
            if (state.HasValue)
            {
                switch (state.Value)
                {
                    // These two states leave the name empty, so no lookup runs and the binding
                    // receives null.
                    case StorageState.NoState:
                    case StorageState.AutoSave:
                        resourceName = string.Empty;
                        break;
                    case StorageState.Save:
                    case StorageState.SaveAs:
                        resourceName = "save-filled-small";
                        break;
                    case StorageState.SavedError:
                        resourceName = "warning-sign-small";
                        break;
                }
            }
            // The empty-name check keeps FindResource from being called, since it throws for a key
            // it cannot find.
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
