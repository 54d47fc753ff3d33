using System;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    /// <summary>
    /// Deletes the selected rows from the document.
    /// </summary>
    /// <seealso cref="DataCompare.Engine.Actions.Shared.CmdActionBase" />
    public class CmdActionRowsDelete : CmdActionBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="CmdActionRowsDelete"/> class.
        /// </summary>
        /// <inheritdoc/>
        public CmdActionRowsDelete()
        {
            Position = null;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the index of the position.
        /// </summary>
        /// <value>
        /// The index of the position.
        /// </value>
        public int? Position { get; set; }
        #endregion Properties

        #region Execute

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objParam">The object parameter.</param>
        /// <returns>The <see cref="ActionCapture"/> to support undo/redo.</returns>
        /// <inheritdoc/>
        public override ActionCapture? Execute(ActionContext context, object? objParam)
        {
            if (!CanExecute(context, objParam, Position))
            {
                return null;
            }

            var dv = context.ResolveSide().Presenter.DocumentView.DataView;
            int deletePos;
            var cs = context.ResolveSide().Presenter.Selection;

            dv.Source.BeginCapture();

            // An explicit position deletes exactly that one row and ignores the selection.
            if (Position.HasValue)
            {
                deletePos = Position.Value;
                dv.RowDelete(deletePos);
            }
            else
            {
                var source = new CellIteratorSource(dv, cs.Bounds);

                // The top row is recorded before the delete so the selection can move to the row
                // that slides into that place.
                deletePos = cs.Bounds.TopRow;
                dv.RowsDelete(source);
            }

            // One row is selected at the old position; after deleting the last rows this index may
            // equal the row count.
            context.ResolveSide().Presenter.SelectRows(deletePos, 1);
            return new ActionCaptureGridChange(this, context, cs, dv.Source.EndCapture());
        }

        #endregion

        #region internal CanExecute
        private static bool CanExecute(ActionContext context, object? objParam, int? position)
        {
            if (!ActionHelper.CanEditAll(context)) return false;
            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }
            // Is a position value specified
            if (position.HasValue)
            {
                // Check the index and return the result.
                return context.ResolveSide().Presenter.DocumentView.DataView.Rows.IsIndexInRange(position.Value);
            }
            else
            {
                // See if rows are selected.
                var cs = context.ResolveSide().Presenter.Selection;

                // Check that rows are selected
                if (cs.IsRows()) return true;

                // Empty and column selections cannot delete rows.
                if (cs.IsEmpty() || cs.IsColumns()) return false;
            }

            // Selections that are neither rows, columns nor empty still allow the delete, which
            // removes the rows they span.
            return true; // Other selections default to execute.
        }

        /// <summary>
        /// Determines whether this instance can execute the specified action context.
        /// </summary>
        /// <param name="context">Action context.</param>
        /// <param name="objParam">The object parameter.</param>
        /// <returns>Result of the check.</returns>
        public static bool CanExecute(ActionContext context, object? objParam)
        {
            return CanExecute(context, objParam, null);
        }
        #endregion Can execute
    }
}
