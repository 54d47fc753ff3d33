/*
 * Sorts the active side's rows by the columns covered by the current cell selection, all in one
 * direction taken from the parameter. Each column yielded by the selection iterator becomes a sort
 * key. The sort covers the whole document region, with case matching and symbol ignoring both
 * turned off. As with the other sort commands, only a ViewTable has its previous sort and row
 * order saved into an undo capture.
 */
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionRowSortView : CmdActionBase
    {
        public CmdActionRowSortView()
        {
         
        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam)) return null;

            View view = context.ResolveSide().Presenter.DocumentView.DataView;
            var viewTable = (view is ViewTable);
            CellSelection selection = context.ResolveSide().Presenter.Selection;
            // The iterator walks the view inside the selection's bounding rectangle; only its
            // columns are used here.
            var iterator = new CellIteratorSource(view, selection.Bounds);
            RowSortEditable rowSortEditable = new RowSortEditable(RowSort.Empty);
            // If the parameter carries no direction, the sort defaults to ascending.
            var sortDirection = objParam.GetParameter<SortDirection>(SortDirection.Ascending);
            IDIndexStatic64<Row> rowOrderIDUndo = null;
            RowSort sortUndo = null;

            if (viewTable)
            {
                sortUndo = view.Rows.Sort.Clone();
                rowOrderIDUndo = view.Rows.GetRowOrder();
            }

            foreach (var column in iterator.Columns())
            {
                // AddBottom is called once per column in iteration order, so the first column
                // yielded comes first in the key list, and every key shares the same direction.
                rowSortEditable.AddBottom(column, sortDirection);
            }

            view.Rows.Sort = new RowSort(rowSortEditable);
            view.Rows.SortRegion = context.ResolveSide().Document.DocumentRegion;
            view.Rows.MatchCaseSort = false;
            view.Rows.IgnoreSymbolsSort = false;

            view.Rows.ApplySort(false);

            if (viewTable) return new ActionCaptureSortChange(this, context, rowOrderIDUndo, sortUndo);
            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (!context.CanEditAll()) return false;
            if (context.HasCompareDocument()) return false;
            // An empty selection, or one made of whole rows, disables the command because it gives
            // no column range to sort by.
            if (context.ResolveSide().Presenter.Selection.IsEmpty() || context.ResolveSide().Presenter.Selection.IsRows()) return false;

            return true;
        }
    }
}
