/*
 * Fills in missing rows on one side of a compare document across a row range taken from the whole
 * document or from the selection. For each compare row, EnsureRow is called for the target side;
 * when it succeeds, the target row receives values copied from the matching row on the other side.
 * AddMode decides which columns are copied: none, every mapped column, or only the key columns.
 * All writes happen inside one capture, whose change count sets CompareChange and the result
 * message.
 */
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Compare.Extensions;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.EditCompare
{
    public class CmdActionRowAddMissing : CmdActionBase, ICompareAction
    {
        private CompareAdd _compareAdd;

        public CmdActionRowAddMissing()
        {
        }

        public CompareAdd AddMode { get => _compareAdd; set => _compareAdd = value; }

        public override ActionCapture Execute(ActionContext context, object? objParam)
        {
            EditScope editScope = objParam.GetParameter(EditScope.Selection);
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

            if (iStart != -1 && iEnd != -1)
            {
                View view = context.ResolveViewUpdate(this.Orientation);
                bool left_mode = context.LeftDirected(this.Orientation);

                // Each pair maps a target column (Item1) to a source column (Item2). With
                // CompareAdd.Empty or an unlisted mode the array is empty, so rows are only
                // ensured and not filled.
                var map_columns = _compareAdd switch
                {
                    CompareAdd.Empty => System.Array.Empty<(Column, Column)>(),

                    CompareAdd.Full => df.CompileColumnMap(
                        left_mode, 
                        (col) => { return col.IsMapped(); }),

                    CompareAdd.Key => df.CompileColumnMap(
                        left_mode, 
                        (col) => { return col.IsKey; }),

                    _ => System.Array.Empty<(Column, Column)>()
                };

                view.Source.BeginCapture();

                for (int index = iStart; index <= iEnd; index++)
                {
                    // Rows for which EnsureRow returns false are skipped; the loop advances the
                    // index by one each time and never adjusts iEnd.
                    if (df.EnsureRow(left_mode, index, out RowCompare ? target))
                    {
                        // Both rows come from the same compare row: the source row is looked up on
                        // the opposite side (!left_mode) and the target row on this side.
                        Row? rowLookup
                            = df.LookupRow(!left_mode, target);

                        Row? rowTarget
                            = df.LookupRow(left_mode, target);

                        // If either row cannot be resolved, no values are copied for that compare
                        // row.
                        if (rowLookup != null && rowTarget != null)
                        {
                            foreach (var map in map_columns)
                            {
                                rowTarget[map.Item1] = rowLookup[map.Item2];
                            }
                        }
                    }
                }

                IEditCapture capture = view.Source.EndCapture();

                this.ResultMessage = ActionHelper.MakeCaptureChangeMessage(
                    capture, "added", "No rows added.");

                this.CompareChange = (capture.ChangeCount > 0);

                return new ActionCaptureGridChange(this, context, selection, capture);
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object? objParam, CommandSide commandSide, CompareAdd compareAdd)
        {
            if (!ActionHelper.CanEditAll(context, commandSide)) return false;
            if (!ActionHelper.HasCompareDocument(context)) return false;

            EditScope editScope = objParam.GetParameter(EditScope.Selection);
            DocumentCompare compare = context.CompareDocument;

            // Key mode is offered only when the compare document has a key, since it copies key
            // columns.
            if (compareAdd == CompareAdd.Key)
            {
                if (!compare.HasKey) return false;
            }

            // Document scope skips the selection test; otherwise the command side needs a
            // non-empty selection.
            if (editScope == EditScope.Document) return true;

            IDataPresenter? presenter = context.ResolveSide(commandSide).Presenter;

            return !presenter.Selection.IsEmpty();
        }
    }
}
