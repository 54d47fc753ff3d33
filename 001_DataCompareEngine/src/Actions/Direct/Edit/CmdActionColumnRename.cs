/*
 * Opens the active side's column editor, but only when the selection spans exactly one column, the
 * side is editable and no compare document is present; no capture is returned.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Helper;
using WelmeLio.Core.MVVM.Extensions;
using DataCompare.Engine.Actions.Shared.Constant;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionColumnRename : CmdActionBase
    {
        public CmdActionColumnRename()
        {
            this.ActivateArea = ActivationArea.None;
        }
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }
            context.ResolveSide().Presenter.ShowColumnEditor();
            return null;
        }
        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (!context.CanEditAll())
            {
                return false;
            }
            if (context.HasCompareDocument())
            {
                return false;
            }
            // Any width other than 1 is refused; for example, a selection over columns 2 to 4 has
            // width 3 and fails, and so does a width of 0.
            if(context.ResolveSide().Presenter.Selection.Bounds.Width != 1)
            {
                return false;
            }
            return true;
        }
    }
}
