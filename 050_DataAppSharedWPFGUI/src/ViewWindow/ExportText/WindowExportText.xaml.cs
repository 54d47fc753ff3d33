using System.Windows;

namespace DataApp.Shared.WPFGUI.ViewWindow.ExportText
{
    /// <summary>
    /// The window of WindowExportTextModel.
    /// </summary>
    public partial class WindowExportText : Window
    {
        public WindowExportText()
        {
            InitializeComponent();
        }
    }
}
