/*
 * Tracks the width of each column of an editor grid, keyed by column ID, and keeps a running total
 * of all stored widths so it never has to be summed again. Widths are clamped into an instance
 * min/max range, which is itself clamped into static bounds worked out lazily from the narrowest
 * screen. AddColumn, RemoveColumn, UpdateColumn and Reset each change the dictionary and the total
 * together. The Column indexer setter asks the owning view to lay out again when a width really
 * changes, while SetWidth only touches columns already stored.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

#endregion

namespace WelmeLio.Core.DynamicTable.Grid.EditorGrid {
    public class ColumnWidthCollection : IColumnWidthContainer {
        /// <summary>
        /// A value of -1 means the bound has not been worked out yet; each static getter below
        /// fills its field on first read and then reuses it.
        /// </summary>
        private static int _intMinColumnBound = -1;
        private static int _intDefaultColumnWidth = -1;
        private static int _intMaxColumnBound = -1;
        private readonly Dictionary<ulong, int> _dictWidth = new Dictionary<ulong, int>();
        private readonly EditorGridView _egvOwner;
        /// <summary>
        /// These initializers read the static bounds, so creating the first instance triggers the
        /// screen query.
        /// </summary>
        private int _intMaxColumnWidth = MaxColumnBound;
        private int _intMinColumnWidth = MinColumnBound;
        private int _intTotalWidth;

        public ColumnWidthCollection(EditorGridView egvOwner) { _egvOwner = egvOwner; }

        public int this[int intIndex] {
            get {
                // No data source, an out-of-range index and a column with no stored width all give
                // 0.
                if(_egvOwner.DataSource == null) {return 0;}

                if(!_egvOwner.DataSource.Columns.IsIndexInRange(intIndex)) {return 0;}

                Column acIndex = _egvOwner.DataSource.Columns[intIndex];

                if(!_dictWidth.TryGetValue(acIndex.ID, out int intCurWidth)) {intCurWidth = 0;}

                return intCurWidth;
            }
        }

        public int this[Column columnIndex] {
            get {
                if(!_dictWidth.TryGetValue(columnIndex.ID, out int intCurWidth)) {intCurWidth = 0;}

                return intCurWidth;
            }
            set {
                // Passing true adds a column that is not stored yet, and the layout update runs
                // only when the stored width actually changed.
                if(UpdateColumn(columnIndex, value, true)) {_egvOwner.DoLayoutUpdate();}
            }
        }

        public int TotalWidth => _intTotalWidth;

        public int MinColumnWidth {
            get => _intMinColumnWidth;
            set {
                // -1 restores the static bound; any other value is clamped into the static range.
                // With a narrowest screen 1920 wide the range is 24..1920, so 10 becomes 24.
                if(value != -1) {
                    value = Math.Max(value, MinColumnBound);
                    value = Math.Min(value, MaxColumnBound);
                } else {value = MinColumnBound;}

                if(_intMinColumnWidth != value) {
                    _intMinColumnWidth = value;
                    if(_egvOwner.DataSource != null) {
                        // Clamps every column again. An unknown column reads as 0 here and is
                        // added at the new minimum; no layout update is requested.
                        foreach(Column rcCur in _egvOwner.DataSource.Columns) {
                            UpdateColumn(rcCur, this[rcCur], true);
                        }
                    }
                }
            }
        }

        public int MaxColumnWidth {
            get => _intMaxColumnWidth;
            set {
                if(value != -1) {
                    value = Math.Max(value, MinColumnBound);
                    value = Math.Min(value, MaxColumnBound);
                } else {value = MaxColumnBound;}

                if(_intMaxColumnWidth != value) {
                    _intMaxColumnWidth = value;
                    if(_egvOwner.DataSource != null) {
                        foreach(Column rcCur in _egvOwner.DataSource.Columns) {
                            UpdateColumn(rcCur, this[rcCur], true);
                        }
                    }
                }
            }
        }

        public static int MinColumnBound {
            get {
                // Integer division, e.g. 1920 / 80 = 24.
                if(_intMinColumnBound == -1) {_intMinColumnBound = MaxColumnBound / 80;}

                return _intMinColumnBound;
            }
        }

        public static int DefaultColumnWidth {
            get {
                // For example, 1920 / 10 = 192.
                if(_intDefaultColumnWidth == -1) {_intDefaultColumnWidth = MaxColumnBound / 10;}

                return _intDefaultColumnWidth;
            }
        }

        public static int MaxColumnBound {
            get {
                if(_intMaxColumnBound == -1) {
                    try {
                        // Starts at int.MaxValue and keeps the smallest screen width, so the bound
                        // fits the narrowest screen.
                        _intMaxColumnBound = int.MaxValue;
                        foreach(Screen s in Screen.AllScreens) {
                            if(_intMaxColumnBound > s.Bounds.Width) {_intMaxColumnBound = s.Bounds.Width;}
                        }
                    }
                    catch(Exception) {
                        //
                        // An error occurred trying read the screen width.
                        // Use an arbitrary value as substitute.
                        //
                        _intMaxColumnBound = 1500;
                    }
                }

                return _intMaxColumnBound;
            }
        }

        public int? GetWidth(Column columnIndex) {
            if(_egvOwner.DataSource == null) {return null;}

            // Null, unlike the indexers' 0, tells "no width stored" apart from a stored width.
            if(_dictWidth.TryGetValue(columnIndex.ID, out int intWidth)) {return intWidth;}

            return null;
        }

        /// <summary>
        /// Passing false means a column that is not already stored is neither added nor changed,
        /// and the call returns false.
        /// </summary>
        public bool SetWidth(Column columnIndex, int intWidth) { return UpdateColumn(columnIndex, intWidth, false); }

        internal void AddColumn(Column columnIndex) {
            // A duplicate add is ignored so the total is not counted twice. The default width is
            // not clamped to the min/max here.
            if(!_dictWidth.ContainsKey(columnIndex.ID)) {
                _intTotalWidth += DefaultColumnWidth;
                _dictWidth[columnIndex.ID] = DefaultColumnWidth;
            }
        }

        internal void RemoveColumn(Column columnIndex) {
            // An unknown column subtracts 0, so a second removal leaves the total unchanged.
            if(!_dictWidth.TryGetValue(columnIndex.ID, out int intCurWidth)) {intCurWidth = 0;}

            _intTotalWidth -= intCurWidth;
            _dictWidth.Remove(columnIndex.ID);
        }

        internal bool UpdateColumn(int intIndex, int intNewWidth) { return UpdateColumn(_egvOwner.DataSource.Columns[intIndex], intNewWidth, true); }

        internal bool UpdateColumn(Column columnIndex, int intNewWidth, bool bAdd) {
            // A new column counts as width 0, so the total grows by its whole new width.
            if(!_dictWidth.TryGetValue(columnIndex.ID, out int intCurWidth)) {
                if(!bAdd) {return false;}

                intCurWidth = 0;
            }

            // Max is applied after min, so if the minimum exceeds the maximum, the maximum wins.
            // For example, with a range of 24..1920, a request of 3000 stores 1920.
            intNewWidth = Math.Max(intNewWidth, _intMinColumnWidth);
            intNewWidth = Math.Min(intNewWidth, _intMaxColumnWidth);

            // Returns true only on a real change; the indexer setter uses that to decide on a
            // layout update.
            if(intCurWidth != intNewWidth) {
                _intTotalWidth = _intTotalWidth - intCurWidth + intNewWidth;
                _dictWidth[columnIndex.ID] = intNewWidth;
                return true;
            }

            return false;
        }

        internal void Reset() {
            // Rebuilds from the current columns at the default width, e.g. 5 columns × 192 give a
            // total of 960.
            _dictWidth.Clear();
            _intTotalWidth = 0;

            if(_egvOwner.DataSource != null) {
                foreach(Column rcCur in _egvOwner.DataSource.Columns) {
                    _dictWidth[rcCur.ID] = DefaultColumnWidth;
                    _intTotalWidth += DefaultColumnWidth;
                }
            }
        }
    }
}
