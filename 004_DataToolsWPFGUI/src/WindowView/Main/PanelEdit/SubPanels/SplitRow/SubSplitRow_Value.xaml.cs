/*
 * Code-behind for the value-split sub-panel. ViewModel returns the DataContext as
 * SubSplitRow_ValueModel, or null for any other context.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
    /// <summary>
    /// Interaction logic for SubSplitRow_Value.xaml
    /// </summary>
    public partial class SubSplitRow_Value : UserControl
    {
        public SubSplitRow_Value()
        {
            InitializeComponent();
        }

        public SubSplitRow_ValueModel ViewModel => DataContext as SubSplitRow_ValueModel;
    }
}
