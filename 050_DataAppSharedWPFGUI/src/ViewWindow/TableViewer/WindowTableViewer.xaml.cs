using System.Windows;

namespace DataApp.Shared.WPFGUI.ViewWindow.TableViewer
{
    /// <summary>
    /// The window of WindowTableViewerModel.
    /// </summary>
    public partial class WindowTableViewer : Window
    {
        public WindowTableViewer()
        {
            InitializeComponent();
        }
    }
}
