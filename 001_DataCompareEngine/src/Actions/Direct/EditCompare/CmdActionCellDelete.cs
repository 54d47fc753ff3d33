/*
 * In compare mode, clears cells on the edited side whose values differ from the matching cell on
 * the opposite side, over either the whole grid or the selection bounds. Rows are walked through
 * the compare document, which pairs each compare row with a source row on the opposite side and a
 * target row on the edited side. Columns are paired through a map limited to mapped columns. All
 * writes happen inside one edit capture on the target view, which supplies the change count for
 * the result message and the grid-change capture that is returned.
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
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.EditCompare
{
    public class CmdActionCellDelete : CmdActionBase, ICompareAction
    {
        public CmdActionCellDelete()
        {
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            var editScope = objParam.GetParameter(EditScope.Selection);
            IDataPresenter dataPresenter = context?.ResolveSide(Orientation)?.Presenter;
            CellSelection selection = dataPresenter?.Selection;
            DocumentCompare documentCompare = context?.CompareDocument;
            // A value of -1 marks an unset bound. It survives for any scope other than Document or
            // Selection, and also in Document scope on an empty grid, where RowCount 0 gives a
            // last row of -1. In both cases the method returns null.
            int columnLeft = -1;
            int columnRight = -1;
            int rowTop = -1;
            int rowBottom = -1;

            if (dataPresenter == null) return null;
            if (documentCompare == null) return null;

            switch (editScope)
            {
                case EditScope.Document:
                    columnLeft = 0;
                    columnRight = dataPresenter.ColumnCount - 1;
                    
                    rowTop = 0;
                    rowBottom = dataPresenter.RowCount - 1;
                    break;
                case EditScope.Selection:
                    columnLeft = dataPresenter.Selection.Bounds.LeftColumn;
                    columnRight = dataPresenter.Selection.Bounds.RightColumn;
                    
                    rowTop = dataPresenter.Selection.Bounds.TopRow;
                    rowBottom = dataPresenter.Selection.Bounds.BottomRow;
                    break;
            }

            if (columnLeft != -1 && columnRight != -1 && rowTop != -1 && rowBottom != -1)
            {
                View view = context.ResolveViewUpdate(Orientation);
                var leftDirected = context.LeftDirected(Orientation);
                // Only columns mapped to a column on the other side take part; each entry pairs a
                // target column on the edited side with its source column.
                var map = documentCompare.CompileColumnMap(leftDirected, columnLeft, columnRight,
                    col => col.IsMapped());

                view.Source.BeginCapture();

                for (int ri = rowTop; ri <= rowBottom; ri++)
                {
                    RowCompare rowCompare = documentCompare.GetRow(ri);
                    // The source row comes from the opposite side (!leftDirected) and the target
                    // row from the edited side. A compare row present on only one side yields a
                    // null row and is skipped.
                    Row rowSource = documentCompare.LookupRow(!leftDirected, rowCompare);
                    Row rowTarget = documentCompare.LookupRow(leftDirected, rowCompare);

                    if (rowSource != null && rowTarget != null)
                    {
                        foreach ((Column columnTarget, Column columnSource) element in map)
                        {
                            var sourceValue = rowSource[element.columnSource];
                            var targetValue = rowTarget[element.columnTarget];

                            if (IsDifferent(context, sourceValue, targetValue))
                            {
                                // Cells that the compare document's comparer treats as equal are
                                // left untouched, so only real differences are recorded as
                                // changes.
                                rowTarget[element.columnTarget] = null;
                            }
                        }
                    }
                }

                IEditCapture capture = view.Source.EndCapture();

                ResultMessage = ActionHelper.MakeCaptureChangeMessage(capture, "deleted", "No cells deleted.");
                // CompareChange is true only when at least one cell was actually cleared.
                CompareChange = (capture.ChangeCount > 0);

                return new ActionCaptureGridChange(this, context, selection, capture);
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam, CommandSide commandSide)
        {
            if (!context.CanEditAll(commandSide)) return false;
            if (!context.HasCompareDocument()) return false;

            var editScope = objParam.GetParameter(EditScope.Selection);

            // Document scope needs no selection; Selection scope needs a non-empty one on the
            // given side.
            return editScope == EditScope.Document || !context.ResolveSide(commandSide).Presenter.Selection.IsEmpty();
        }

        private static bool IsDifferent(ActionContext context, string sourceValue, string targetValue)
        {
            // Any nonzero result from the comparer counts as a difference, so the comparer's own
            // rules decide equality.
            return context.CompareDocument.Comparer.Compare(sourceValue, targetValue) != 0;
        }
    }
}
