namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views
{
  
    using Interfaces;
    using WelmeLio.Core.TextTable.Storage.Shared.Interface;

    /// <summary>
    /// Wraps a report so rows and cells pass through to it, while column lookups always go to the
    /// underlying source's columns, not any virtual column selection of the wrapped report.
    /// </summary>
    public class ViewOriginalColumns
        :
             IReportSource
        , ICellSource
        , System.IDisposable
    {

        private readonly IReportSource _rcWrapped;

        public ViewOriginalColumns( IReportSource rcWrapped )
        {
            _rcWrapped = rcWrapped;
        }

        /// <summary>
        /// Holds nothing to release; the wrapped report is not disposed here.
        /// </summary>
        public void Dispose()
        { }

        #region IReportSource
        public IReportSource Source { get { return _rcWrapped.Source; } }
        /// <summary>
        /// Deliberately skips the wrapped report's columns so indexes match the cell indexers
        /// below.
        /// </summary>
        public IColumnCollection Columns { get { return _rcWrapped.Source.Columns; } }       // Use base Snapshot columns
        public IRowCollection Rows { get { return _rcWrapped.Rows; } }           // Use the original
        #endregion

        /// <code>
        /// -----------------------------------------------------------------------
        /// ICellSource implementation which indexes into a wrapped ICellSource,
        /// but for the column collection uses base columns rather than any
        /// selection of virtual view columns..
        /// -----------------------------------------------------------------------
        /// </code>
        public string this[int nRow, int nColumn]
        {
            // The column index is resolved against the source's column set, so nColumn counts
            // original columns; the same index on the wrapped report's own Columns may name a
            // different column.
            get { return _rcWrapped.Rows[nRow][_rcWrapped.Source.Columns[nColumn]]; }
            set { _rcWrapped.Rows[nRow][_rcWrapped.Source.Columns[nColumn]] = value; }
        }

        /// <code>
        /// -----------------------------------------------------------------------
        /// ICellSource implementation which indexes into a wrapped ICellSource,
        /// but for the column collection uses base columns rather than any
        /// selection of virtual view columns..
        /// -----------------------------------------------------------------------
        /// </code>
        public string this[int nRow, Column column]
        {
            get { return _rcWrapped.Rows[nRow][column]; }
            set { _rcWrapped.Rows[nRow][column] = value; }
        }

        /// <code>
        /// -----------------------------------------------------------------------
        /// ICellSource implementation which indexes into a wrapped ICellSource,
        /// but for the column collection uses base columns rather than any
        /// selection of virtual view columns.
        ///
        /// Field content is of the ORIGINAL (unformatted) variety
        /// -----------------------------------------------------------------------
        /// </code>
        public string this[IRowEx row, IColumnEx column]
        {
            get
            {
                // Forwards to the wrapped report's own cell lookup, so the wrapped report must
                // also implement ICellSource or the cast throws InvalidCastException.
                return ((ICellSource)_rcWrapped)[row, column];
            }

            set
            {
                ((ICellSource)_rcWrapped)[row, column] = value;
            }
        }
    }
}
