using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.Shared
{
    /// <summary>
    /// Interaction logic for PageSourceTable.xaml, a page of every edit panel.
    /// </summary>
    public partial class PageSourceTable : UserControl
    {
        public PageSourceTable()
        {
            InitializeComponent();
        }
    }
}
