/*
 * Code-behind for the Job editor page: it builds the XAML-defined controls and exposes the
 * DataContext as a PageEditorJobModel, or null otherwise.
 */
using System.Windows.Controls;

namespace DataStream.WPFGUI.WindowView.Main.Page.EditJob
{
    /// <summary>
    /// Interaction logic for PageEditorJob.xaml
    /// </summary>
    public partial class PageEditorJob : UserControl
    {
        public PageEditorJob()
        {
            InitializeComponent();
        }

        public PageEditorJobModel ViewModel => DataContext as PageEditorJobModel;
    }
}
