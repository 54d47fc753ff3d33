/*
 * In compare mode, copies cell values from the opposite side into the edited side, over the whole
 * grid or the selection bounds. UpdateMode decides which cells are written. Different overwrites
 * each target cell that the compare document's comparer finds unequal to its source. Any other
 * mode fills only target cells that are null or empty. The compare document is asked to ensure a
 * row exists before each lookup, and all writes are grouped into one edit capture whose change
 * count drives the result message and the returned capture.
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
using System;

namespace DataCompare.Engine.Actions.Direct.EditCompare
{
    public class CmdActionCellUpdate : CmdActionBase, ICompareAction
    {
        /// <summary>
        /// This is the update mode chosen through UpdateMode before Execute runs.
        /// </summary>
        private CompareUpdate _compareUpdate;

        public CmdActionCellUpdate()
        {
        }

        public CompareUpdate UpdateMode
        {
            get { return _compareUpdate; }
            set { _compareUpdate = value; }
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            var editScope = objParam.GetParameter(EditScope.Selection);
            IDataPresenter dataPresenter = context?.ResolveSide(Orientation)?.Presenter;
            CellSelection selection = dataPresenter?.Selection;
            DocumentCompare documentCompare = context?.CompareDocument;
            // A value of -1 means unset. A scope outside Document and Selection, or Document scope
            // on an empty grid (RowCount 0 gives a last row of -1), leaves a -1 and ends the
            // method with null.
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
                var compareUpdate = _compareUpdate;

                // Only mapped column pairs are visited; each entry pairs a target column on the
                // edited side with its source column on the opposite side.
                var map = documentCompare.CompileColumnMap(leftDirected, columnLeft, columnRight, 
                    col => col.IsMapped());

                view.Source.BeginCapture();

                for (int ri = rowTop; ri <= rowBottom; ri++)
                {
                    // Delete only reads existing compare rows, but this command first asks the
                    // compare document to ensure a row for this index on the edited side. The
                    // lookups below can still return null, and such a row is skipped.
                    documentCompare.EnsureRow(leftDirected, ri, out RowCompare rowCompare);
                    Row rowSource = documentCompare.LookupRow(!leftDirected, rowCompare);
                    Row rowTarget = documentCompare.LookupRow(leftDirected, rowCompare);

                    if (rowSource != null && rowTarget != null)
                    {
                        foreach ((Column columnTarget, Column columnSource) element in map)
                        {
                            var sourceValue = rowSource[element.columnSource];
                            var targetValue = rowTarget[element.columnTarget];

                            // Example: with source "A" and target "B", Different writes "A". The
                            // default mode keeps "B" because it is not empty, but it would write
                            // "A" over an empty or null target.
                            switch (compareUpdate)
                            {
                                case CompareUpdate.Different:
                                    if (IsDifferent(context, sourceValue, targetValue))
                                    {
                                        rowTarget[element.columnTarget] = sourceValue;
                                    }
                                    break;
                                default:
                                    if (String.IsNullOrEmpty(targetValue))
                                    {
                                        rowTarget[element.columnTarget] = sourceValue;
                                    }
                                    break;
                            }
                        }
                    }
                }

                IEditCapture capture = view.Source.EndCapture();

                ResultMessage = ActionHelper.MakeCaptureChangeMessage(capture, "updated", "No cells updated.");
                // CompareChange is true only when at least one cell was written.
                CompareChange = (capture.ChangeCount > 0);

                return new ActionCaptureGridChange(this, context, selection, capture);
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam, CommandSide commandSide, 
            CompareUpdate compareUpdate)
        {
            if (!context.CanEditAll(commandSide)) return false;
            if (!context.HasCompareDocument()) return false;

            var editScope = objParam.GetParameter(EditScope.Selection);

            // Document scope is allowed once editing is permitted and a compare document is
            // present; Selection scope also needs a non-empty selection.
            return editScope == EditScope.Document || !context.ResolveSide(commandSide).Presenter.Selection.IsEmpty();
        }

        private static bool IsDifferent(ActionContext context, string sourceValue, string targetValue)
        {
            // Any nonzero comparer result counts as different, so the comparer decides what equal
            // means.
            return context.CompareDocument.Comparer.Compare(sourceValue, targetValue) != 0;
        }
    }
}
