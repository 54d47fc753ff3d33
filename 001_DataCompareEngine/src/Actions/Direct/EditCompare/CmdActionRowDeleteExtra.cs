/*
 * Deletes compare rows that exist on only one side, within a row range taken from the whole
 * document or from the current selection. LeftDirected on the action's orientation decides which
 * side counts as extra. Deletions go through DocumentCompare.DeleteRow inside a capture on the
 * target view's source, and the capture's change count sets CompareChange and the result message.
 */
using System;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document.Compare;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.EditCompare
{
    public class CmdActionRowDeleteExtra : CmdActionBase, ICompareAction
    {
        public CmdActionRowDeleteExtra() { }

        public override ActionCapture Execute(ActionContext context, object? objParam)
        {
            EditScope editScope = objParam.GetParameter<EditScope>(EditScope.Selection);
            IDataPresenter? presenter = context?.ResolveSide(this.Orientation)?.Presenter;
            CellSelection? selection = presenter?.Selection;
            DocumentCompare? df = context?.CompareDocument;

            int iStart = -1;
            int iEnd = -1;

            if (presenter == null) return null;
            if (df == null) return null;


            switch (editScope)
            {
                case EditScope.Document:
                    iStart = 0;
                    iEnd = presenter.RowCount - 1;
                    break;

                case EditScope.Selection:
                    iStart = presenter.Selection.Bounds.TopRow;
                    iEnd = presenter.Selection.Bounds.BottomRow;
                    break;
            }

            // Both bounds stay at -1 for any scope other than Document or Selection, which skips
            // the work and returns null.
            if (iStart != -1 && iEnd != -1)
            {
                bool left_mode = context.LeftDirected(this.Orientation);
                View view = context.ResolveViewUpdate(this.Orientation);

                view.Source.BeginCapture();

                int index = iStart;
                bool removed;

                while (index <= iEnd)
                {
                    var row = df.GetRow(index);

                    removed = false;

                    if (left_mode)
                    {
                        // In left mode a row is extra when its left ID is set and its right ID is
                        // UInt64.MaxValue; right mode tests the mirror case.
                        if ((row.RowLeftID != UInt64.MaxValue) && (row.RowRightID == UInt64.MaxValue))
                        {
                            removed = df.DeleteRow(index);
                        }
                    }
                    else
                    {
                        if ((row.RowRightID != UInt64.MaxValue) && (row.RowLeftID == UInt64.MaxValue))
                        {
                            removed = df.DeleteRow(index);
                        }
                    }

                    // A successful delete is treated as pulling the next row into the same index,
                    // so the index stays and the end moves up. With a range of 0 to 3 and row 1
                    // deleted, the old row 2 is tested at index 1 and the end becomes 2. When
                    // DeleteRow returns false, the row is kept and the index moves on.
                    if (removed) iEnd--;
                    else index++;
                }

                var capture = view.Source.EndCapture();

                this.ResultMessage = ActionHelper.MakeCaptureChangeMessage(
                    capture, "deleted", "No rows deleted.");

                this.CompareChange = (capture.ChangeCount > 0);

                return new ActionCaptureGridChange(this, context, selection, capture);
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object? objParam, CommandSide commandSide)
        {
            if (!ActionHelper.CanEditAll(context, commandSide)) return false;
            if (!ActionHelper.HasCompareDocument(context)) return false;

            EditScope editScope = objParam.GetParameter<EditScope>(EditScope.Selection);

            // Document scope is always allowed once editing and a compare document are available;
            // Selection scope needs a non-empty selection.
            if (editScope == EditScope.Document) return true;

            IDataPresenter? presenter = context.ResolveSide(commandSide).Presenter;

            return !presenter.Selection.IsEmpty();
        }
    }
}
