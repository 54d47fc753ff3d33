/*
 * Blanks the cells of the active side's data view inside a region picked by a SelectionScope
 * parameter, and returns the change as a grid-change capture. Execute repeats the CanExecute
 * check, turns the presenter's current selection into the region the scope asks for, opens a
 * capture on the view's source, blanks that region's bounds and then closes the capture into the
 * result. CanExecute refuses when the side cannot be edited or a compare document is present.
 */
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Shared;
using WelmeLio.Core.MVVM.Extensions;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionCellsClear : CmdActionBase
    {
        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            // A missing or mistyped parameter becomes None, which CanExecute rejects, so Execute
            // has already returned null before this switch can see None.
            SelectionScope selectionScope = objParam.GetParameter<SelectionScope>(SelectionScope.None);

            View viewOut = context.ResolveSide().Presenter.DocumentView.DataView;

            CellSelection cellSelection = context.ResolveSide().Presenter.Selection;
            // Cell has no case, so the presenter's selection is cleared exactly as it stands. Row
            // and Column rebuild the region from the selection's top row and height, or its left
            // column and width; for example, a selection over rows 4 to 6 under Row gives
            // RowRange(4, 3).
            switch (selectionScope)
            {
                case SelectionScope.None:
                    cellSelection = null;
                    break;
                case SelectionScope.All:
                    cellSelection = CellSelection.CellRange(new CellRect(viewOut));
                    break;
                case SelectionScope.Row:
                    cellSelection = CellSelection.RowRange(cellSelection.Bounds.TopRow, cellSelection.Bounds.Height);
                    break;
                case SelectionScope.Column:
                    cellSelection = CellSelection.ColumnRange(cellSelection.Bounds.LeftColumn, cellSelection.Bounds.Width);
                    break;
            }

            if (cellSelection != null)
            {
                // The capture is opened before blanking so that every cell change made by
                // RangeBlank is in the object EndCapture returns, which is stored with the region
                // used.
                viewOut.Source.BeginCapture();
                CellIteratorSource rangeBlock = new CellIteratorSource(viewOut, cellSelection.Bounds);
                viewOut.RangeBlank(rangeBlock);

                return new ActionCaptureGridChange(this, context, cellSelection, viewOut.Source.EndCapture());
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

            SelectionScope selectionScope = objParam.GetParameter<SelectionScope>(SelectionScope.None);

            CellSelection cellSelection = context.ResolveSide().Presenter.Selection;

            // All is allowed even with nothing selected, while Cell needs a non-empty selection.
            // Row is refused for a column selection and Column for a row selection; any other
            // scope returns false.
            switch (selectionScope)
            {
                case SelectionScope.None:
                    return false;
                case SelectionScope.All:
                    return true;
                case SelectionScope.Cell:
                    return !cellSelection.IsEmpty();
                case SelectionScope.Row:
                    return !cellSelection.IsEmpty() && !cellSelection.IsColumns();
                case SelectionScope.Column:
                    return !cellSelection.IsEmpty() && !cellSelection.IsRows();
            }
            return false;
        }
    }
}
