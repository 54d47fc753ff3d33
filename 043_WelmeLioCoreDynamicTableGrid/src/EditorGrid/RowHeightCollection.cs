/*
 * Tracks how many text lines each row of the owning grid's data source takes up, and keeps a
 * running total of lines across all rows. Only rows taller than one line are stored, keyed by row
 * ID, and a row with no entry counts as one line. Reset rebuilds the counts from the data source.
 * IncRowCount and RemoveRow keep the counts in step as rows come and go, and UpdateRow moves the
 * total by the difference between the old and new heights.
 */
using System;

using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.EditorGrid
{
    public class RowHeightCollection
    {
        #region Member variables.

        private readonly EditorGridView _egvOwner;
        private int _intRowCount;
        private int _intTotalLines;
        /// <summary>
        /// Maps row ID to line count and holds only values above 1, because UpdateRow removes any
        /// entry that falls back to 1.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<ulong, int> _dictHeight = new System.Collections.Generic.Dictionary<ulong, int>();

        #endregion Member variables.
        #region Constructors.

        public RowHeightCollection(EditorGridView egvOwner)
	    {
            this._egvOwner = egvOwner;
	    }

        #endregion Constructors.
        #region  Accessors.

        public int this[int intIndex]
        {
            get
            {
                // With no data source, every index reads as one line; otherwise the index must be
                // within the range of Rows.
                if (this._egvOwner.DataSource == null) return 1;
                int intResult;
                if (this._dictHeight.TryGetValue(this._egvOwner.DataSource.Rows[intIndex].ID, out intResult)) return intResult;
                return 1;
            }
        }

        public int this[Row rowIndex]
        {
            get
            {
                int intResult;
                if (this._dictHeight.TryGetValue(rowIndex.ID, out intResult)) return intResult;
                return 1;
            }
        }

        public int TotalLines { get { return this._intTotalLines; } }

        #endregion Accessors.
        #region  Implementation.

        internal void IncRowCount()
        {
            // A new row starts at one line, so the total grows by one and no dictionary entry is
            // needed.
            this._intTotalLines++;
            this._intRowCount++;
        }

        internal void RemoveRow(Row rowIndex)
        {
            int intLines;
            // A row with no entry counts as one line, so removing it takes 1 off the total.
            if (!this._dictHeight.TryGetValue(rowIndex.ID, out intLines)) intLines = 1;
            this._intTotalLines -= intLines;
            this._intRowCount--;
            this._dictHeight.Remove(rowIndex.ID);
        }

        internal bool UpdateRow(int intIndex, int intNewLines)
        {
            return this.UpdateRow(this._egvOwner.DataSource.Rows[intIndex], intNewLines);
        }

        internal bool UpdateRow(Row rowIndex, int intNewLines)
        {
            Boolean bResult = false;

            // Heights below one, including zero or negative values, are raised to 1. Example:
            // updating a row stored at 3 to 5 moves the total by -3 +5 = +2 and stores 5, and then
            // updating it to 1 takes 4 off the total and removes the entry. The method returns
            // true only when the height changed.
            intNewLines = Math.Max(1, intNewLines);

            int intLines;
            if (!this._dictHeight.TryGetValue(rowIndex.ID, out intLines)) intLines = 1;
            if (intLines != intNewLines)
            {
                this._intTotalLines -= intLines;
                this._intTotalLines += intNewLines;
                if (intNewLines > 1)
                    this._dictHeight[rowIndex.ID] = intNewLines;
                else
                    this._dictHeight.Remove(rowIndex.ID);
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Returns true only if stored heights were cleared, but the counts are recomputed either
        /// way, so afterwards every row reads as one line.
        /// </summary>
        internal bool Reset()
        {
            Boolean bResult = false;

            if (this._dictHeight.Count > 0)
            {
                this._dictHeight.Clear();
                bResult = true;
            }

            if (this._egvOwner.DataSource != null)
            {
                this._intRowCount = this._egvOwner.DataSource.Rows.Count;
                this._intTotalLines = this._intRowCount;
            }
            else
            {
                this._intRowCount = 0;
                this._intTotalLines = 0;
            }

            return bResult;
        }

        #endregion Implementation.
    }
}
