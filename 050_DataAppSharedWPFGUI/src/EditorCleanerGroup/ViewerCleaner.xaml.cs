/*
 * Code-behind of the read-only cleaner viewer; ViewModel reads DataContext as a
 * ViewerCleanerModel, and is null otherwise.
 */
using System.Windows.Controls;

namespace DataApp.Shared.WPFGUI.EditorCleanerGroup
{
    /// <summary>
    /// Interaction logic for ViewerCleaner.xaml
    /// </summary>
    public partial class ViewerCleaner : UserControl
    {
        public ViewerCleaner()
        {
            InitializeComponent();
        }

        public ViewerCleanerModel ViewModel => DataContext as ViewerCleanerModel;
    }
}
