/*
 * Steps between differing cells and ends the comparison from the bottom panel. Each of the four
 * move commands is made by CreateMove with a fixed direction and cached on first access. Running
 * one sends a new cell-navigation action through the page, and its enabled state comes from that
 * action's static CanExecute against the page's action context. The update-all command clears the
 * comparison when one exists and the page is idle, and refresh reuses move-first.
 */
using System.Windows.Input;
using DataCompare.Engine.Actions.Constant;
using DataCompare.WPFGUI.ActionView.CompareNavigate;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.Shared;
using WelmeLio.Core.MVVM.Helper;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed
{
    /// <summary>
    /// Steps through the differences of a comparison: the cells that differ, from the current
    /// selection.
    /// </summary>
    public class PanelActivityNavigateModel : BasePanelActivityModel, IActivityPanelNavigable
    {
        private RelayCommand _cmdMoveFirst;
        private RelayCommand _cmdMovePrevious;
        private RelayCommand _cmdMoveNext;
        private RelayCommand _cmdMoveLast;
        private RelayCommand _cmdClearCompare;

        public PanelActivityNavigateModel(IPageCompare documentPage)
            : base(documentPage)
        {
        }

        public override bool ShowClose => false;

        public override string Title => "Differences";

        public override ActivityPanelType PanelType => ActivityPanelType.Navigate;

        public ICommand CommandMoveFirst => _cmdMoveFirst ??= CreateMove(NavigationType.First);

        public ICommand CommandMovePrevious => _cmdMovePrevious ??= CreateMove(NavigationType.Previous);

        public ICommand CommandMoveNext => _cmdMoveNext ??= CreateMove(NavigationType.Next);

        public ICommand CommandMoveLast => _cmdMoveLast ??= CreateMove(NavigationType.Last);

        /// <summary>
        /// Ends the comparison.
        /// </summary>
        public override ICommand CommandUpdateAll => _cmdClearCompare ??= new RelayCommand(
            objParam => DocumentPage.ClearDocumentCompare(), objParam => DocumentPage?.HaveCompareDocument == true && !DocumentPage.IsProcessing);

        /// <summary>
        /// Returns the same cached instance as CommandMoveFirst, so both bindings share one command
        /// and one enabled state.
        /// </summary>
        public override ICommand CommandRefresh => CommandMoveFirst;

        private RelayCommand CreateMove(NavigationType navigationType)
        {
            // The direction is captured in both closures and passed as the action parameter; a new
            // CmdActionCellNavigate is created on every execution.
            return new RelayCommand(
                objParam => DocumentPage.ProcessCommandAction(new CmdActionCellNavigate(), navigationType),
                objParam => DocumentPage != null && CmdActionCellNavigate.CanExecute(DocumentPage.ActionContext, navigationType));
        }
    }
}
