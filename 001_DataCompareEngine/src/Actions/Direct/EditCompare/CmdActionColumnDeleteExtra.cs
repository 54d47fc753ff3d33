/*
 * Deletes unmapped columns from one side's view within a column range taken from the whole
 * document or from the current selection. It walks that side's compare column collection, removes
 * each unmapped entry from it and collects the matching view column. All collected columns are
 * then deleted from the view in one call inside a capture. The result message and CompareChange
 * reflect whether the capture recorded any change.
 */
using System.Collections.Generic;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Compare.Extensions;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.EditCompare
{
    public class CmdActionColumnDeleteExtra : CmdActionBase, ICompareAction
    {
        /// <summary>
        /// CompareChange starts true, and Execute resets it from the capture's change count.
        /// </summary>
        public CmdActionColumnDeleteExtra()
        {
            this.CompareChange = true;
        }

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
                    iEnd = presenter.ColumnCount - 1;
                    break;

                case EditScope.Selection:
                    iStart = presenter.Selection.Bounds.LeftColumn;
                    iEnd = presenter.Selection.Bounds.RightColumn;
                    break;
            }

            // Any scope other than Document or Selection leaves both bounds at -1, so nothing is
            // captured and null is returned.
            if (iStart != -1 && iEnd != -1)
            {
                bool left_mode = context.LeftDirected(this.Orientation);

                ColumnCompareCollection columns = df.ResolveColumns(left_mode);
                View view = context.ResolveViewUpdate(this.Orientation);

                List<Column> removeColumns
                    = new List<Column>();

                view.Source.BeginCapture();

                // Removing an entry shifts later columns down one place, so the index stays put
                // and the end shrinks instead. For a range of 1 to 4 with column 2 unmapped, the
                // old column 3 is checked next at index 2 and the end becomes 3.
                int index = iStart;

                while (index <= iEnd)
                {
                    var column = columns[index];
                    bool removed = false;

                    if (!column.IsMapped())
                    {
                        // The view column is found by the compare column's view ID before the
                        // compare entry is dropped, because the lookup needs that entry.
                        removeColumns.Add(view.Columns.FindID(column.ColumnViewID));
                        columns.RemoveAt(index);
                        removed = true;
                    }

                    if (removed) iEnd--;
                    else index++;
                }

                view.ColumnsDelete(removeColumns);

                IEditCapture capture = view.Source.EndCapture();

                this.ResultMessage = ActionHelper.MakeCaptureChangeMessage(
                    capture, "deleted", "No columns deleted.");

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

            // Document scope needs no selection; Selection scope needs a non-empty selection on
            // the command's side.
            if (editScope == EditScope.Document) return true;

            IDataPresenter? presenter = context.ResolveSide(commandSide).Presenter;

            return !presenter.Selection.IsEmpty();
        }
    }
}
