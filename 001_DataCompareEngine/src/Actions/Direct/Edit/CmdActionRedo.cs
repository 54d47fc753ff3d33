using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Constant;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    /// <summary>
    /// Redoes the last undone editing event.
    /// </summary>
    /// <seealso cref="DataCompare.Engine.Actions.Shared.CmdActionBase" />
    public class CmdActionRedo : CmdActionBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="CmdActionRedo"/> class.
        /// </summary>
        /// <param name="context">Action context.</param>
        public CmdActionRedo(ActionContext context)
        {
            ApplyActionSettings(context);
            CheckDocument = true;
        }

        /// <summary>
        /// Redoes the last undone action of the targeted document.
        /// </summary>
        /// <param name="context">Action context.</param>
        /// <param name="objParam">The parameter.</param>
        /// <returns>The <see cref="ActionCapture"/> to support undo/redo.</returns>
        /// <inheritdoc/>
        public override ActionCapture? Execute(ActionContext context, object? objParam)
        {
            // The redo stack may have changed since construction, so the check is repeated before
            // acting.
            if (!CanExecute(context, Orientation))
            {
                return null;
            }

            var document = context.ResolveSide(Orientation)!.Document;
            // Redo runs on the undo stack directly, so this command returns no capture of its own
            // and adds no new undo entry.
            document.UndoBroker.UndoStack.Redo();
            return null;
        }

        #region CanExecute

        /// <summary>
        /// Determines whether this instance can execute the specified action context.
        /// </summary>
        /// <param name="context">Action context.</param>
        /// <param name="commandSide">Identifies the targeted <see cref="CommandSide"/>.</param>
        /// <returns>Result of the check.</returns>
        public static bool CanExecute(ActionContext context, CommandSide commandSide)
        {
            if (!ActionHelper.CanEditAll(context)) return false;

            // Individual document (or state) may prevent execution.
            var vc = context.ResolveSide(commandSide);
            // A side without a document, or a stack with nothing to redo, disables the command.
            if (vc?.Document != null && vc.Document.UndoBroker.UndoStack.CanRedo())
            {
                return true;
            }
            return false;
        }
        #endregion Can Execute

        #region Implementation
        /// <summary>
        /// Flags are read from the action about to be redone, so the refresh and memory cleanup
        /// match that change.
        /// </summary>
        private void ApplyActionSettings(ActionContext context)
        {
            if (context.ResolveSide().Document.UndoBroker.UndoStack.RedoAction()
                is ActionCapture ac)
            {
                RefreshFlags = ac.RefreshFlags;
                // A large redone change asks for memory cleanup afterwards.
                MemoryClean = ac.WasLargeChange();
            }
        }
        #endregion
    }
}
