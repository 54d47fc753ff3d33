/*
 * Sorts the resolved side's data view by the column at ColumnIndex, with AddColumn choosing which
 * RowSort operator merges that column into the current sort. Only a ViewTable yields a capture:
 * for it, the old sort and the row order are snapshotted first so ActionCaptureSortChange can hold
 * them. Other views are sorted in place and the method returns null, as it also does for an
 * out-of-range column index.
 */
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document.Compare;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Direct.Auto
{
    public class CmdActionSortView : CmdActionBase
    {
        public CmdActionSortView() { }

        public int ColumnIndex { get; set; }

        public bool AddColumn { get; set; }

        public override ActionCapture Execute(ActionContext context, object? objParam)
        {
            View view = context.ResolveSide().Presenter.DocumentView.DataView;

            bool table_mode = (view is ViewTable);

            ColumnIndex = objParam.GetParameter<int>(ColumnIndex);

            if (view.Columns.IsIndexInRange(ColumnIndex))
            {
                Column column;
                IDIndexStatic64<Row>? sortIndex = null;
                RowSort? rowSortCopy = null;

                if (table_mode)
                {
                     // The snapshot has to be taken before the sort operators and ApplySort change
                     // the rows, or the capture would hold the new order.
                     rowSortCopy = view.Rows.Sort.Clone();
                     sortIndex = view.Rows.GetRowOrder();
                }

                column = view.Columns[ColumnIndex];

                if (AddColumn) view.Rows.Sort += column;
                else view.Rows.Sort %= column;

                // Every run sorts with the document's region culture and resets MatchCaseSort and
                // IgnoreSymbolsSort to false, whatever the rows carried before.
                view.Rows.SortRegion = context.ResolveSide().Document.DocumentRegion;
                view.Rows.MatchCaseSort = false;
                view.Rows.IgnoreSymbolsSort = false;
                view.Rows.ApplySort(false);

                if (table_mode)
                {
                    return new ActionCaptureSortChange(this, context,
                        sortIndex, rowSortCopy);
                }
            }

            return null;
        }

        public static bool CanExecute(ActionContext context, object? objParam)
        {
            if (context?.ResolveSide()?.Document == null) return false;
            if (context?.ResolveSide()?.Presenter?.DocumentView == null) return false;

            return true;
        }
    }
}
