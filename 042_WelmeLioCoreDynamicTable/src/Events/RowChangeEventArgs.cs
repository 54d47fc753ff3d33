using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Events
{
    /// <summary>
    /// Defines the change arguments for a DataRow change
    /// </summary>
    public class RowChangeEventArgs
    {
        private readonly RowChangeType _ctChange;
        private readonly Row _rowChange;
        private readonly int _intIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="RowChangeEventArgs"/> class.
        /// </summary>
        /// <param name="ctChange">The CT change.</param>
        public RowChangeEventArgs(RowChangeType ctChange)
            : this(ctChange, null, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowChangeEventArgs"/> class.
        /// </summary>
        /// <param name="ctChange">The CT change.</param>
        /// <param name="rowChange">The changed row.</param>
        /// <param name="intIndex">The row index.</param>
        public RowChangeEventArgs(RowChangeType ctChange, Row rowChange, int intIndex)
        {
            _ctChange = ctChange;
            _rowChange = rowChange;
            _intIndex = intIndex;
        }

        /// <summary>
        /// Gets the change type
        /// </summary>
        /// <value>The type of the change.</value>
        public RowChangeType Change
        {
            get { return _ctChange; }
        }

        /// <summary>
        /// Gets the row of the event.
        /// </summary>
        /// <value>The row of the change.</value>
        public Row Row
        {
            get { return _rowChange; }
        }

        /// <summary>
        /// Gets the row index
        /// </summary>
        /// <value>The row index.</value>
        public int Index
        {
            get { return _intIndex; }
        }
    }
}
