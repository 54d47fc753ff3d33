/*
 * Undoes the last recorded change on one side's document through that document's undo stack. The
 * constructor copies the refresh flags from the top undo entry when that entry is an
 * ActionCapture, and it turns on document checking and memory cleanup. Execute and CanExecute both
 * resolve the side from Orientation.
 */
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionUndo : CmdActionBase
    {
        public CmdActionUndo(ActionContext context)
        {
            ApplyActionSettings(context);

            CheckDocument = true;
            MemoryClean = true;
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, Orientation)) return null;
            context.ResolveSide(Orientation).Document.UndoBroker.UndoStack.Undo();
            return null;
        }

        public static bool CanExecute(ActionContext context, CommandSide commandSide)
        {
            if (!context.CanEditAll()) return false;

            var side = context.ResolveSide(commandSide);

            // A side that resolves to null, or that has no document, disables undo instead of
            // throwing.
            if (side?.Document != null && side.Document.UndoBroker.UndoStack.CanUndo()) return true;

            return false;
        }

        private void ApplyActionSettings(ActionContext context)
        {
            if (context.ResolveSide().Document.UndoBroker.UndoStack.UndoAction() is ActionCapture action)
            {
                RefreshFlags = action.RefreshFlags;
                MemoryClean = action.WasLargeChange();
            }
        }
    }
}
