/*
 * Applies a sort definition, passed in as a RowSortEditable parameter, to the active side's data
 * view together with its region, case and symbol options. For a ViewTable, the previous sort and
 * row order are captured first so an ActionCaptureSortChange can restore them. Other views are
 * sorted without a capture.
 */
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    public class CmdActionRowSortDirect : CmdActionBase
    {
        public CmdActionRowSortDirect()
        {

        }

        public override ActionCapture Execute(ActionContext context, object objParam)
        {
            if (!CanExecute(context, objParam)) return null;

            View view = context.ResolveSide().Presenter.DocumentView.DataView;
            var viewTable = (view is ViewTable);
            var rowSortEditable = objParam.GetParameter((RowSortEditable)null);
            IDIndexStatic64<Row> rowOrderIDUndo = null;
            RowSort sortUndo = null;

            if (viewTable)
            {
                sortUndo = view.Rows.Sort.Clone();
                rowOrderIDUndo = view.Rows.GetRowOrder();
            }

            // A sort definition with no entries clears the sort rather than building a RowSort
            // from an empty list.
            if (rowSortEditable.Count > 0)
            {
                view.Rows.Sort = new RowSort(rowSortEditable);
            }
            else view.Rows.Sort = RowSort.Empty;

            view.Rows.SortRegion = rowSortEditable.SortRegion;
            view.Rows.MatchCaseSort = rowSortEditable.MatchCase;
            view.Rows.IgnoreSymbolsSort = rowSortEditable.IgnoreSymbols;

            // ApplySort runs only after the keys, region and both options are set, so they all
            // take effect in one pass. This command passes true, where the selection-based sort
            // passes false.
            view.Rows.ApplySort(true);

            if (viewTable) return new ActionCaptureSortChange(this, context, rowOrderIDUndo, sortUndo);
            return null;
        }

        public static bool CanExecute(ActionContext context, object objParam)
        {
            if (!context.CanEditAll()) return false;
            if (context.HasCompareDocument()) return false;

            View view = context.ResolveSide().Presenter.DocumentView.DataView;
            var rowSortEditable = objParam.GetParameter((RowSortEditable)null);

            if (rowSortEditable == null) return false;

            // The command is disabled when the sort parameter is missing or the view has no rows.
            return (view.Rows.Count > 0);
        }
    }
}
