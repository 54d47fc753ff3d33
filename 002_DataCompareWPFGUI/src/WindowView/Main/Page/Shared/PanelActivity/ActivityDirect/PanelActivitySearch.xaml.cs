using System.Windows.Controls;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect
{
    /// <summary>
    /// The view of the search and replace panel: the rule to find with, where to look, and the
    /// find and replace steps.
    /// </summary>
    public partial class PanelActivitySearch : UserControl
    {
        public PanelActivitySearch()
        {
            InitializeComponent();
        }
    }
}
