using System.Windows.Controls;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect
{
    /// <summary>
    /// The view of the sort panel: the columns to sort the current document by.
    /// </summary>
    public partial class PanelActivitySort : UserControl
    {
        public PanelActivitySort()
        {
            InitializeComponent();
        }
    }
}
