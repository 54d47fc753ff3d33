/*
 * Auto-sizes the columns of both the left and right presenters and redraws them, whichever side is
 * active. The action can always run and returns no capture, so the change is not recorded.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using WelmeLio.Core.MVVM.Extensions;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace DataCompare.Engine.Actions.Direct.GridView
{
    public class CmdActionAutoSizeColumnWidth : CmdActionBase
    {
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            // Sizing runs before redrawing so the redraw shows the new widths, and both sides are
            // handled without checking which side is active.
            context.SideLeft.Presenter.AutoSizeColumns(true);
            context.SideRight.Presenter.AutoSizeColumns(true);

            context.SideLeft.Presenter.RedrawAll();
            context.SideRight.Presenter.RedrawAll();

            return null;
        }
        public static bool CanExecute(ActionContext context, object objParam)
        {
            return true;
        }
    }
}
