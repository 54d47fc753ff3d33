/*
 * Code-behind for a user control that loads its markup and exposes its data context typed.
 */
namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed
{
    using System.Windows.Controls;

    public partial class PanelActivityNavigate : UserControl
    {
        public PanelActivityNavigate() => InitializeComponent();

        /// <summary>
        /// Returns null if DataContext is unset or of another type, since "as" does not throw.
        /// </summary>
        public PanelActivityNavigateModel ViewModel => this.DataContext as PanelActivityNavigateModel;
    }
}
