/*
 * Fixed snapshots of part of another report source. ViewWindow takes a range of columns plus
 * either a range of rows or an explicit row list, once, at construction, and stores them in two
 * list-backed collections. Later changes in the source are not reflected, because the collections
 * accept subscribers to their change events and ignore them. Cell access by position goes through
 * the snapshot lists to the row objects, while the identity indexer forwards to the source.
 * Lookups by ID or by object use an index that is built on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views {
    public class ViewWindow : IReportSource {
        private readonly IReportSource _viewSource;
        private readonly ViewWindowColumnPresentation _columnPresentation;
        private readonly ViewWindowRowPresentation _rowPresentation;

        public ViewWindow(IReportSource viewSource, IEnumerable<Row> enumRows) {
            _viewSource = viewSource;
            // Takes every source column; because the end bound is inclusive, passing Count just
            // goes one past the last index, which the index filter ignores.
            _columnPresentation = new ViewWindowColumnPresentation(viewSource, 0, viewSource.Columns.Count);
            _rowPresentation = new ViewWindowRowPresentation(viewSource, enumRows);
        }

        /// <summary>
        /// The CellRect bounds are inclusive positions in the source's column order and row order.
        /// </summary>
        public ViewWindow(IReportSource viewSource, CellRect cellRect) {
            _viewSource = viewSource;
            _columnPresentation = new ViewWindowColumnPresentation(viewSource, cellRect.LeftColumn, cellRect.RightColumn);
            _rowPresentation = new ViewWindowRowPresentation(viewSource, cellRect.TopRow, cellRect.BottomRow);
        }

        /// <summary>
        /// No subscriptions or unmanaged resources are held here, so there is nothing to release.
        /// </summary>
        public void Dispose() {
        }

        /// <summary>
        /// Returns the wrapped source's own Source, not the wrapped source itself.
        /// </summary>
        public IReportSource Source => _viewSource.Source;

        public IColumnCollection Columns => _columnPresentation;

        public IRowCollection Rows => _rowPresentation;

        public string this[int nRow, int nColumn] {
            get => _rowPresentation[nRow][_columnPresentation[nColumn]];
            set => _rowPresentation[nRow][_columnPresentation[nColumn]] = value;
        }

        public string this[int nRow, Column column] {
            get => _rowPresentation[nRow][column];
            set => _rowPresentation[nRow][column] = value;
        }

        public string this[IRowEx row, IColumnEx column] {
            get => _viewSource[row, column];
            set => _viewSource[row, column] = value;
        }
    }

    public class ViewWindowColumnPresentation : IColumnCollection {
        private readonly IReportSource _viewSource;
        private readonly List<Column> _lstEntries;
        private IDIndex32<Column> _riIndex;

        internal ViewWindowColumnPresentation(IReportSource viewSource, int start, int end) {
            // ReSharper disable once PossibleNullReferenceException
            _viewSource = viewSource;
            // start and end are both inclusive positions in the source's column order; for
            // example, start 2 and end 4 keep the third to fifth columns, three in all.
            // Out-of-range bounds give fewer columns instead of throwing.
            _lstEntries = viewSource.Columns.Where((value, index) => index >= start && index <= end).ToList();
        }

        public int Count => _lstEntries.Count;

        public Column this[int index] => _lstEntries[index];

        public Column this[string strName] {
            // ReSharper disable once PossibleNullReferenceException
            get {
                int nIndex = FindByName(strName);
                if (nIndex != -1) {
                    return _lstEntries[nIndex];
                }
                return null;
            }
        }

        public System.Collections.IEnumerator GetEnumerator() {
            return _lstEntries.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<Column> System.Collections.Generic.IEnumerable<Column>.GetEnumerator() {
            return _lstEntries.GetEnumerator();
        }

        public bool Contains(Column value) {
            CheckIndex();
            return _riIndex.Contains(value);
        }

        /// <summary>
        /// Linear, case-insensitive ordinal search by name that returns the first match's index, or
        /// -1.
        /// </summary>
        public int FindByName(string strName) {
            for (int nIndex = 0; nIndex < _lstEntries.Count; ++nIndex) {
                if (string.Compare(strName, this[nIndex].Name, StringComparison.OrdinalIgnoreCase) == 0) {
                    return nIndex;
                }
            }
            return -1;
        }

        public Column FindID(uint uintID) {
            CheckIndex();
            return _riIndex[uintID];
        }

        public int GetIndex(Column value) {
            CheckIndex();
            return _riIndex.GetIndex(value);
        }

        public int GetIndexByID(uint id) {
            CheckIndex();
            return _riIndex.GetIndexByID(id);
        }

        /// <summary>
        /// Handlers are accepted and discarded; the contents never change after construction, so
        /// there is nothing to report.
        /// </summary>
        public event ColumnChangeEventHandler ColumnChange {
            add { }
            remove { }
        }

        /// <summary>
        /// Builds the ID index once from the list, on the first lookup; this works only because the
        /// list is never changed afterwards.
        /// </summary>
        private void CheckIndex() {
            if (_riIndex == null) {
                _riIndex = new IDIndex32<Column>(_lstEntries);
            }
        }
    }

    /// <summary>
    /// Row counterpart of the column snapshot; it can also hold an explicit row list in the
    /// caller's order, which need not be contiguous in the source.
    /// </summary>
    public class ViewWindowRowPresentation : IRowCollection {
        private readonly IReportSource _viewSource;
        private readonly List<Row> _lstEntries;
        private IDIndex64<Row> _riIndex;

        internal ViewWindowRowPresentation(IReportSource viewSource, IEnumerable<Row> enumRows) {
            _viewSource = viewSource;
            _lstEntries = enumRows.ToList();
        }

        internal ViewWindowRowPresentation(IReportSource viewSource, int start, int end) {
            _viewSource = viewSource;
            // Inclusive row positions, filtered in the same way as the column range.
            _lstEntries = viewSource.Rows.Where((value, index) => index >= start && index <= end).ToList();
        }

        public int Count => _lstEntries.Count;

        public Row this[int index] => _lstEntries[index];

        public System.Collections.IEnumerator GetEnumerator() {
            return _lstEntries.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<Row> System.Collections.Generic.IEnumerable<Row>.GetEnumerator() {
            return _lstEntries.GetEnumerator();
        }

        public int GetIndex(Row value) {
            CheckIndex();
            return _riIndex.GetIndex(value);
        }

        public int GetIndexByID(ulong id) {
            CheckIndex();
            return _riIndex.GetIndexByID(id);
        }

        public Row FindID(ulong rowID) {
            CheckIndex();
            return _riIndex[rowID];
        }

        public event RowChangeEventHandler RowChange {
            add { }
            remove { }
        }

        /// <summary>
        /// Built on the first lookup and never rebuilt, which matches a list that is fixed at
        /// construction.
        /// </summary>
        private void CheckIndex() {
            if (_riIndex == null) {
                _riIndex = new IDIndex64<Row>(_lstEntries);
            }
        }
    }
}
