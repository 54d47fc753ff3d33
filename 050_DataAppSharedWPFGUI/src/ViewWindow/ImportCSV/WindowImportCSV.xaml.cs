using System.Windows;

namespace DataApp.Shared.WPFGUI.ViewWindow.ImportCSV
{
    /// <summary>
    /// The window of WindowImportCSVModel.
    /// </summary>
    public partial class WindowImportCSV : Window
    {
        public WindowImportCSV()
        {
            InitializeComponent();
        }
    }
}
