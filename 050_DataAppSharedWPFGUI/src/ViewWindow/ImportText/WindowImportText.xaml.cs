using System.Windows;

namespace DataApp.Shared.WPFGUI.ViewWindow.ImportText
{
    /// <summary>
    /// The window of WindowImportTextModel.
    /// </summary>
    public partial class WindowImportText : Window
    {
        public WindowImportText()
        {
            InitializeComponent();
        }
    }
}
