/*
 * Sets the active side's row height mode from a LineSizeMode parameter. CanExecute always allows
 * it and Execute returns no capture, so only the presenter's display setting changes.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using WelmeLio.Core.MVVM.Extensions;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace DataCompare.Engine.Actions.Direct.GridView
{
    public class CmdActionSetLineHeightMode : CmdActionBase
    {
        public CmdActionSetLineHeightMode()
        {

        }
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }
            // A missing or mistyped parameter falls back to default(LineSizeMode), which is the
            // enum's zero value.
            LineSizeMode value = objParam.GetParameter(default(LineSizeMode));

            context.ResolveSide().Presenter.SetRowHeightMode(value);
            return null;
        }
        public static bool CanExecute(ActionContext context, object objParam)
        {
            return true;
        }
    }
}
