/*
 * Compares two table views row by row and builds a DocumentCompare from the pairing. When the
 * column map marks a key present on both sides, both views are re-sorted by the key columns and
 * merged like a sorted join. Otherwise rows are aligned in their current order with a bounded
 * look-ahead search. Execute sets the shared view, accessor and comparer fields that the lazy row
 * iterators read while the document loads its rows. For any view it re-sorted, the previous sort
 * and row order are returned so the caller can restore them.
 */
using DataApp.Shared.Engine.Exchange;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using System;
using DataCompare.Engine.Document.Compare;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using DataCompare.Engine.Document.Compare.Model;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataCompare.Engine.Actions.AsyncView
{
    public class CompareDocumentsAction : IAsynAction<CompareDocumentsParams, CompareDocumentsResult>
    {
        /// <summary>
        /// Set by Execute before any iterator runs. The iterators and CompareRowFull read these
        /// fields lazily, so the fields must describe the current call's views and columns.
        /// </summary>
        private View _viewLeft;
        private RowAccessor _accessorLeft;
        private View _viewRight;
        private RowAccessor _accessorRight;
        private StringComparer _stringComparer;

        public void Initialise(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
        }

        public void Execute(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            DocumentCompare? documentResult = null;
            // The total of both row counts sets the progress ceiling. A matched pair advances
            // progress by one, so 3 left and 3 right rows that all match end at 3 of 6.
            int rowCount = monitor.Parameter.LeftView.Rows.Count + monitor.Parameter.RightView.Rows.Count;
            bool keyMatch = false;
            IDIndexStatic64<Row>? leftRowOrder = null;
            RowSort? leftSortOrderOld = null;
            IDIndexStatic64<Row>? rightRowOrder = null;
            RowSort? rightSortOrderOld = null;

            _viewLeft = monitor.Parameter.LeftView;
            _viewRight = monitor.Parameter.RightView;
            _accessorLeft = CreateLeftAccessor(monitor);
            _accessorRight = CreateRightAccessor(monitor);
            // One comparer, built from the region with the case and symbol options, serves both
            // row matching and the document.
            _stringComparer = monitor.Parameter.Region.CreateStringComparer(monitor.Parameter.MatchCase, monitor.Parameter.IgnoreSymbols);


            if (CheckKey(monitor))
            {
                // Both views must be ordered ascending by the key columns, in map order, for
                // CompareRowsKey to line rows up.
                var sortLeft = new RowSort(CreateLeftSort(monitor));
                // Only when the current sort differs are the old sort cloned and the row order
                // captured. Otherwise both stay null in the result, meaning there is nothing to
                // restore.
                if (sortLeft != _viewLeft.Rows.Sort)
                {
                    leftSortOrderOld = _viewLeft.Rows.Sort.Clone();
                    leftRowOrder = _viewLeft.Rows.GetRowOrder();
                    _viewLeft.Rows.Sort = sortLeft;
                }

                // The right view gets the same treatment with its own key columns and the same
                // region, case and symbol settings.
                sortLeft = new RowSort(CreateRightSort(monitor));
                if (sortLeft != _viewRight.Rows.Sort)
                {
                    rightSortOrderOld = _viewRight.Rows.Sort.Clone();
                    rightRowOrder = _viewRight.Rows.GetRowOrder();
                    _viewRight.Rows.Sort = sortLeft;
                }
                keyMatch = true;
            }

            // When both views are empty, no document is made and Result is null.
            if (rowCount > 0)
            {
                monitor.Initialise(rowCount);
                monitor.SetMessageTemplate("Comparing row <%TaskPosition%>");
                documentResult = MakeDocument(monitor.Parameter);
                // The chosen iterator is lazy, so comparison and progress updates happen while
                // LoadRows enumerates it.
                documentResult.LoadRows(keyMatch ? CompareRowsKey(monitor) : CompareRowsLookAhead(monitor));
            }


            monitor.Result = new CompareDocumentsResult
            {
                RowSortLeft = leftSortOrderOld,
                SortIndexLeft = leftRowOrder,
                RowSortRight = rightSortOrderOld,
                SortIndexRight = rightRowOrder,
                Result = documentResult,
            };

            monitor.SetMessageTemplate("Comparing - complete");
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Merges two views sorted on the compare columns: equal rows pair up, and the smaller row
        /// is emitted alone and its side advanced. Example: keys A,B,D on the left and B,C,D on the
        /// right give (A,-), (B,B), (-,C), (D,D).
        /// </summary>
        private IEnumerable<RowCompare> CompareRowsKey(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            int indexLeft = 0;
            int indexRight = 0;
            int indexTotal = 0;

            // Stopping the monitor ends only this paired phase; the tail loops below still emit
            // the remaining rows.
            while (indexLeft < _viewLeft.Rows.Count && indexRight < _viewRight.Rows.Count && monitor.Running)
            {
                int compareValue = CompareRowFull(indexLeft, indexRight);
                if (compareValue == 0)
                {
                    yield return new RowCompare(_viewLeft.Rows[indexLeft], _viewRight.Rows[indexRight]);
                    indexLeft++;
                    indexRight++;
                    indexTotal++;
                }
                else if (compareValue < 0)
                {
                    yield return new RowCompare(_viewLeft.Rows[indexLeft], null);
                    indexLeft++;
                    indexTotal++;
                }
                else
                {
                    yield return new RowCompare(null, _viewRight.Rows[indexRight]);
                    indexRight++;
                    indexTotal++;
                }

                monitor.UpdateProgress(indexTotal);
            }

            // Once one side runs out, every remaining row on the other side has no partner. At
            // most one of these two loops does any work.
            while (indexLeft < _viewLeft.Rows.Count)
            {
                yield return new RowCompare(_viewLeft.Rows[indexLeft], null);
                indexLeft++;
                indexTotal++;
                monitor.UpdateProgress(indexTotal);
            }

            while (indexRight < _viewRight.Rows.Count)
            {
                yield return new RowCompare(null, _viewRight.Rows[indexRight]);
                indexRight++;
                indexTotal++;
                monitor.UpdateProgress(indexTotal);
            }
        }





        /// <summary>
        /// Aligns rows in their existing order. On a mismatch, it searches up to lookAhead rows
        /// ahead on each side for a row equal to the current row opposite. It then skips the side
        /// with the nearer match, emitting the skipped rows alone. Each mismatch can cost up to 2 ×
        /// lookAhead row comparisons.
        /// </summary>
        public IEnumerable<RowCompare> CompareRowsLookAhead(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor, int lookAhead = 10000)
        {
            int indexTotal = 0;
            int indexLeft = 0;
            int indexRight = 0;

            while (indexLeft < _viewLeft.Rows.Count && indexRight < _viewRight.Rows.Count)
            {
                if (CompareRowFull(indexLeft, indexRight) == 0)
                {
                    yield return new RowCompare(_viewLeft.Rows[indexLeft], _viewRight.Rows[indexRight]);
                    indexLeft++;
                    indexRight++;
                    monitor.UpdateProgress(indexTotal++);
                    continue;
                }

                // -1 means no match was found within the window.
                int leftMatch = -1;
                int rightMatch = -1;

                // Look ahead in left to find match for current right
                for (int lookRightIndex = 1; lookRightIndex <= lookAhead && indexLeft + lookRightIndex < _viewLeft.Rows.Count; lookRightIndex++)
                {
                    // Searches the next left rows for the current right row; a hit means the left
                    // rows before it are extra.
                    if (CompareRowFull(indexLeft + lookRightIndex, indexRight) == 0)
                    {
                        leftMatch = indexLeft + lookRightIndex;
                        break;
                    }
                }

                // Look ahead in right to find match for current left
                for (int lookLeftIndex = 1; lookLeftIndex <= lookAhead && indexRight + lookLeftIndex < _viewRight.Rows.Count; lookLeftIndex++)
                {
                    // Searches the next right rows for the current left row; a hit means the right
                    // rows before it are extra.
                    if (CompareRowFull(indexLeft, indexRight + lookLeftIndex) == 0)
                    {
                        rightMatch = indexRight + lookLeftIndex;
                        break;
                    }
                }

                // Prefer right match first
                if (rightMatch != -1 && (leftMatch == -1 || (rightMatch - indexRight) <= (leftMatch - indexLeft)))
                {
                    // Emit all unmatched right rows up to matching right
                    while (indexRight < rightMatch)
                    {
                        // The right side is skipped when its match is no farther away than the
                        // left one, so ties emit right rows first. Example: left A,B,C and right
                        // A,X,B,C. At B against X, the left search finds no X and the right search
                        // finds B one row ahead, so (-,X) is emitted and B and C then pair
                        // normally.
                        yield return new RowCompare(null, _viewRight.Rows[indexRight]);
                        indexRight++;
                        monitor.UpdateProgress(indexTotal++);
                    }
                    continue;
                }

                if (leftMatch != -1)
                {
                    // Emit all unmatched left rows up to matching left
                    while (indexLeft < leftMatch)
                    {
                        // Only a left match was found, so the left rows before it are emitted
                        // alone.
                        yield return new RowCompare(_viewLeft.Rows[indexLeft], null);
                        indexLeft++;
                        monitor.UpdateProgress(indexTotal++);
                    }
                    continue;
                }

                // No match found: mark current rows as mismatched
                yield return new RowCompare(_viewLeft.Rows[indexLeft], _viewRight.Rows[indexRight]);
                // Advancing both sides keeps the alignment moving, and the next pair is compared
                // fresh.
                indexLeft++;
                indexRight++;
                monitor.UpdateProgress(indexTotal++);
            }

            // Emit leftover unmatched rows from either side
            while (indexLeft < _viewLeft.Rows.Count)
            {
                yield return new RowCompare(_viewLeft.Rows[indexLeft], null);
                indexLeft++;
                monitor.UpdateProgress(indexTotal++);
            }

            while (indexRight < _viewRight.Rows.Count)
            {
                yield return new RowCompare(null, _viewRight.Rows[indexRight]);
                indexRight++;
                monitor.UpdateProgress(indexTotal++);
            }
        }

        /// <summary>
        /// Compares the two rows column by column through the paired accessors and returns the
        /// first non-zero result, so earlier compare columns take priority. Both accessors are
        /// built from the same maps, so index i on the right is the partner of index i on the left.
        /// With no compare columns it returns 0, and every pair counts as equal.
        /// </summary>
        private int CompareRowFull(int indexLeft, int indexRight)
        {
            var rowLeft = _viewLeft.Rows[indexLeft];
            var rowRight = _viewRight.Rows[indexRight];

            int compareValue = 0;
            for (int index = 0; compareValue == 0 && index < _accessorLeft.Count; index++)
            {
                var left = _accessorLeft.GetText(index, rowLeft);
                var right = _accessorRight.GetText(index, rowRight);
                compareValue = _stringComparer.Compare(left, right);
            }
            return compareValue;
        }

        /// <summary>
        /// Keyed mode needs a map with IsKey set and both columns present. IsKey is read with
        /// .Value, so a map reached here with a null IsKey throws InvalidOperationException.
        /// </summary>
        private bool CheckKey(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            if (monitor.Parameter.ColumnMap == null || monitor.Parameter.ColumnMap.Length == 0)
                return false;

            return monitor.Parameter.ColumnMap.Any(map => map.IsKey!.Value && map.LeftColumn != null && map.RightColumn != null);
        }


        /// <summary>
        /// Builds an ascending sort on the left key columns in map order. It carries the same
        /// region, case and symbol options that built the comparer.
        /// </summary>
        private RowSortEditable CreateLeftSort(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            var rowSort = new RowSortEditable(RowSort.Empty);
            foreach (var map in monitor.Parameter.ColumnMap.Where(map => map.IsKey!.Value && map.LeftColumn != null && map.RightColumn != null))
            {
                rowSort.AddBottom(map.LeftColumn!, SortDirection.Ascending);
            }
            rowSort.SortRegionName = monitor.Parameter.Region.Name;
            rowSort.MatchCase = monitor.Parameter.MatchCase;
            rowSort.IgnoreSymbols = monitor.Parameter.IgnoreSymbols;
            return rowSort;
        }

        /// <summary>
        /// Mirrors CreateLeftSort over the right columns of the same maps, so the k-th sort key on
        /// each side comes from the same map.
        /// </summary>
        private RowSortEditable CreateRightSort(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            var rowSort = new RowSortEditable(RowSort.Empty);
            foreach (var map in monitor.Parameter.ColumnMap.Where(map => map.IsKey!.Value && map.LeftColumn != null && map.RightColumn != null))
            {
                rowSort.AddBottom(map.RightColumn!, SortDirection.Ascending);
            }
            rowSort.SortRegionName = monitor.Parameter.Region.Name;
            rowSort.MatchCase = monitor.Parameter.MatchCase;
            rowSort.IgnoreSymbols = monitor.Parameter.IgnoreSymbols;
            return rowSort;
        }




        /// <summary>
        /// Chooses the left compare columns: the key pairs if there are any, otherwise every pair
        /// mapped on both sides. Failing both, it takes the first N columns by position, where N is
        /// the smaller column count. Example: no map, 5 left columns and 3 right gives the first 3
        /// on each side.
        /// </summary>
        private RowAccessor CreateLeftAccessor(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            List<Column>? compareColumns = null;
            if (monitor.Parameter.ColumnMap != null && monitor.Parameter.ColumnMap.Length != 0)
            {
                compareColumns = monitor.Parameter.ColumnMap?.Where(map => map.IsKey!.Value && map.LeftColumn != null && map.RightColumn != null)
                    .Select(map => map.LeftColumn)
                    .ToList();

                if (compareColumns.Count == 0)
                {
                    compareColumns = (monitor.Parameter.ColumnMap ?? [])
                        .Where(map => map.LeftColumn != null && map.RightColumn != null)
                        .Select(map => map.LeftColumn)
                        .ToList();
                }
            }

            if (compareColumns == null || compareColumns.Count == 0)
            {
                int compareColumnCount = Math.Min(_viewLeft.Columns.Count, _viewRight.Columns.Count);
                compareColumns = _viewLeft.Columns.Take(compareColumnCount).ToList();
            }
            return new RowAccessor(compareColumns, monitor.Parameter.MatchCase, monitor.Parameter.IgnoreSymbols
                , monitor.Parameter.Region);
        }

        /// <summary>
        /// Applies the same selection as CreateLeftAccessor but takes each map's right column, so
        /// the two lists line up index by index.
        /// </summary>
        private RowAccessor CreateRightAccessor(Monitor<CompareDocumentsParams, CompareDocumentsResult> monitor)
        {
            List<Column>? compareColumns = null;
            if (monitor.Parameter.ColumnMap != null && monitor.Parameter.ColumnMap.Length != 0)
            {
                compareColumns = monitor.Parameter.ColumnMap?.Where(map => map.IsKey!.Value && map.LeftColumn != null && map.RightColumn != null)
                    .Select(map => map.RightColumn)
                    .ToList();

                if (compareColumns.Count == 0)
                {
                    compareColumns = (monitor.Parameter.ColumnMap ?? [])
                        .Where(map => map.LeftColumn != null && map.RightColumn != null)
                        .Select(map => map.RightColumn)
                        .ToList();
                }
            }

            if (compareColumns == null || compareColumns.Count == 0)
            {
                int compareColumnCount = Math.Min(_viewLeft.Columns.Count, _viewRight.Columns.Count);
                compareColumns = _viewRight.Columns.Take(compareColumnCount).ToList();
            }
            return new RowAccessor(compareColumns, monitor.Parameter.MatchCase, monitor.Parameter.IgnoreSymbols
                , monitor.Parameter.Region);
        }

        /// <summary>
        /// The document receives each view with its full column list annotated from the map.
        /// </summary>
        private DocumentCompare MakeDocument(CompareDocumentsParams parameters)
        {
            return new DocumentCompare(_stringComparer
                , parameters.LeftView, MakeLeftColumns(parameters.LeftView, parameters.ColumnMap)
                , parameters.RightView, MakeRightColumns(parameters.RightView, parameters.ColumnMap)
                );
        }


        /// <summary>
        /// Yields one ColumnCompare per left column in view order, paired with its mapped right
        /// column and key flag, or unpaired when no map covers it. ToDictionary throws
        /// ArgumentException if two usable maps share a left column.
        /// </summary>
        private IEnumerable<ColumnCompare> MakeLeftColumns(View viewLeft, ColumnMap[] columnMaps)
        {
            var columnJoin = (columnMaps ?? []).Where(map => map.LeftColumn != null && map.RightColumn != null).ToDictionary(map => map.LeftColumn, map => map);
            foreach (Column columnLeft in viewLeft.Columns)
            {
                if (columnJoin.TryGetValue(columnLeft, out var map))
                {
                    yield return new ColumnCompare(columnLeft, map.RightColumn, map.IsKey!.Value);
                }
                else
                {
                    yield return new ColumnCompare(columnLeft);
                }
            }
        }

        /// <summary>
        /// Works like MakeLeftColumns but is keyed on right columns, so a right column that appears
        /// in two usable maps throws.
        /// </summary>
        private IEnumerable<ColumnCompare> MakeRightColumns(View viewRight, ColumnMap[] columnMaps)
        {
            var columnJoin = (columnMaps ?? []).Where(map => map.LeftColumn != null && map.RightColumn != null).ToDictionary(map => map.RightColumn, map => map);
            foreach (Column columnRight in viewRight.Columns)
            {
                if (columnJoin.TryGetValue(columnRight, out var map))
                {
                    yield return new ColumnCompare(columnRight, map.LeftColumn, map.IsKey!.Value);
                }
                else
                {
                    yield return new ColumnCompare(columnRight);
                }
            }
        }
    }
}
