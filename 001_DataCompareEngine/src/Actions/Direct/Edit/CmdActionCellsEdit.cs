/*
 * Toggles the in-place cell editor on the active side. Execute hides the editor when it is visible
 * and otherwise shows it, passing a boolean parameter to ShowCellEditor, and records no capture.
 * CanExecute needs an editable side, no compare document and a non-empty selection.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Helper;
using WelmeLio.Core.MVVM.Extensions;
using DataCompare.Engine.Actions.Shared.Constant;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionCellsEdit : CmdActionBase
    {
        public CmdActionCellsEdit()
        {
            this.ActivateArea = ActivationArea.None;
        }
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }
            // A missing or non-boolean parameter gives false.
            bool setSelectedText = objParam.GetParameter(false);
            // Only an explicit true counts as visible here; any other value opens the editor.
            if (context.ResolveSide().Presenter.IsEditorVisible == true)
            {
                context.ResolveSide().Presenter.HideCellEditor(true);
            }
            else
            {
                context.ResolveSide().Presenter.ShowCellEditor(setSelectedText);
            }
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
            if (context.ResolveSide().Presenter.Selection.IsEmpty() == false)
            {
                return true;
            }
            return false;
        }
    }
}
