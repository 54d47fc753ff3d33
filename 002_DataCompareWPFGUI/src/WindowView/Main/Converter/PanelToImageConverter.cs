/*
 * Picks a small icon for a document panel from the application resources. A data panel's icon
 * depends on whether it has a document and whether that document's source can auto-save. Values of
 * neither panel type produce null.
 */
using System;
using System.Globalization;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using System.Windows.Data;
using System.Windows.Media;

namespace DataCompare.WPFGUI.WindowView.Main.Converter
{
    /// <summary>
    /// Binds the corresponding image for the panel type
    /// </summary>
    [ValueConversion(typeof(IPage), typeof(ImageSource))]
    public class PanelToImageConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resultImage = default(DrawingImage);

            var resourceName = string.Empty;
            if (value is IDocumentPanelStart)
            {
                resourceName = "home-small";
            }

            // This check runs after the start-panel case, so it wins if both interfaces apply.
            // With no DataDocument the open-folder icon is used. Otherwise a source that can
            // auto-save shows the spreadsheet icon and any other source shows the import icon.
            if (value is IDocumentPanelData panelData)
            {
                resourceName = "folder-open-filled-small";
                if (panelData.DataDocument != null)
                {
                    if (panelData.DataDocument.SourceCanAutoSave())
                    {
                        resourceName = "document-type-spreadsheet-small";
                    }
                    else
                    {
                        resourceName = "data-import-small";
                    }
                }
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
