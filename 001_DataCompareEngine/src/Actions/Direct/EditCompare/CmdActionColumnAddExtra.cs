/*
 * In compare mode, adds to the edited side the columns that exist only on the opposite side,
 * within the full column range or the selection's column bounds. Each unmapped compare column gets
 * a new column at the same position in the edited view, and both compare column lists are updated
 * so the pair counts as mapped. With AddMode Full, the new columns are then filled from the source
 * rows for each mapped row pair. All changes sit in one edit capture.
 */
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
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using System.Collections.Generic;

namespace DataCompare.Engine.Actions.Direct.EditCompare
{
    public class CmdActionColumnAddExtra : CmdActionBase, ICompareAction
    {
        /// <summary>
        /// This chooses whether the new columns stay empty or, with Full, receive values copied
        /// from the opposite side.
        /// </summary>
        private CompareAdd _compareAdd;

        public CmdActionColumnAddExtra()
        {
            // This is only the initial value; Execute replaces it with whether the capture
            // recorded any change.
            CompareChange = true;
        }

        public CompareAdd AddMode
        {
            get { return _compareAdd; }
            set { _compareAdd = value; }
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            var editScope = objParam.GetParameter(EditScope.Selection);
            // Orientation.Invert() selects the opposite side, whose column indexes define the
            // range being brought across.
            IDataPresenter dataPresenter = context?.ResolveSide(Orientation.Invert())?.Presenter;
            CellSelection selection = dataPresenter?.Selection;
            DocumentCompare documentCompare = context?.CompareDocument;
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

            // Only the column bounds are checked. Rows matter only for the Full copy; an empty
            // grid in Document scope gives a last row of -1, which leaves the copy loop empty.
            if (columnLeft != -1 && columnRight != -1)
            {
                var leftDirected = context.LeftDirected(Orientation);
                var columnsInverse = documentCompare.ResolveColumns(!leftDirected);
                var viewSideInverse = context.ResolveViewUpdate(Orientation.Invert());
                var columns = documentCompare.ResolveColumns(leftDirected);
                var viewSideView = context.ResolveViewUpdate(Orientation);
                var mapped = new List<(Column target, Column view)>();
                viewSideView.Source.BeginCapture();

                // Add missing columns
                {
                    try
                    {
                        // BeginEdit is paired with EndEdit in the finally block, so the column
                        // edit is closed even if an insert throws.
                        viewSideView.Source.Columns.BeginEdit();

                        for (int vi = columnLeft; vi <= columnRight; vi++)
                        {
                            // The index vi addresses the opposite side's compare columns.
                            // Inserting at the same index on the edited side keeps both lists
                            // aligned; for example, an unmapped column at index 2 over there is
                            // inserted at index 2 here.
                            var columnCompare = columnsInverse[vi];

                            if (!columnCompare.IsMapped())
                            {
                                var columnInverseID = viewSideInverse.Columns.FindID(columnCompare.ColumnViewID);
                                // The new column is created from the opposite column's Name and
                                // passed that column as well.
                                var column = viewSideView.Source.Columns.InsertNextName(vi, columnInverseID.Name,
                                    columnInverseID);

                                // The opposite entry is replaced by a mapped copy that points at
                                // the new column, and a matching entry is inserted on the edited
                                // side, so later compare steps see the pair as mapped.
                                columnsInverse.UpdateAt(vi, columnCompare.UpdateMapped(column));
                                columns.Insert(vi, new ColumnCompare(column, columnInverseID, false));
                                // Only columns created in this run are recorded, so the Full copy
                                // fills the new columns and leaves existing ones alone.
                                mapped.Add((column, columnInverseID));
                            }
                        }
                    }
                    finally
                    {
                        viewSideView.Source.Columns.EndEdit();
                    }
                }

                if (_compareAdd == CompareAdd.Full)
                {
                    // Copy all values from compared rows
                    for (int ri = rowTop; ri <= rowBottom; ri++)
                    {
                        RowCompare rowCompare = documentCompare.GetRow(ri);

                        // Unmapped rows have no partner to copy from and are skipped; a lookup
                        // that returns null is skipped as well.
                        if (rowCompare.IsMapped())
                        {
                            Row rowSource = documentCompare.LookupRow(!leftDirected, rowCompare);
                            Row rowTarget = documentCompare.LookupRow(leftDirected, rowCompare);

                            if (rowSource != null && rowTarget != null)
                            {
                                foreach ((Column columnTarget, Column columnSource) element in mapped)
                                {
                                    rowTarget[element.columnTarget] = rowSource[element.columnSource];
                                }
                            }
                        }
                    }
                }

                var result = viewSideView.Source.EndCapture();

                ResultMessage = ActionHelper.MakeCaptureChangeMessage(result, "added", "No columns added.");
                // CompareChange ends true only when the capture holds at least one change.
                CompareChange = (result.ChangeCount > 0);

                return new ActionCaptureGridChange(this, context, selection, result);
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam, CommandSide commandSide, CompareAdd parametersAdd)
        {
            if (!context.CanEditAll(commandSide)) return false;
            if (!context.HasCompareDocument()) return false;

            var editScope = objParam.GetParameter(EditScope.Selection);

            // This uses the same availability rule as the other compare edits: Document scope
            // needs no selection, and Selection scope needs a non-empty one on the given side.
            return editScope == EditScope.Document || !context.ResolveSide(commandSide).Presenter.Selection.IsEmpty();
        }
    }
}
