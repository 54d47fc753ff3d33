using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.Shared
{
    /// <summary>
    /// Interaction logic for PageOutputTable.xaml, a page of every edit panel.
    /// </summary>
    public partial class PageOutputTable : UserControl
    {
        public PageOutputTable()
        {
            InitializeComponent();
        }
    }
}
