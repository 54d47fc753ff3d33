
/*
 * Immutable record of a change to a single row: its kind, the Row object and its index.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    public class RowChangeEventArgs
    {
        private readonly RowChangeType _ctChange;
        private readonly Row _rowChange;
        private readonly int _intIndex;

        /// <summary>
        /// For changes with no single row; Row is null and Index is -1, so handlers must check
        /// these before use.
        /// </summary>
        public RowChangeEventArgs(RowChangeType ctChange)
            : this(ctChange, null, -1)
        {
        }

        public RowChangeEventArgs(RowChangeType ctChange, Row rowChange, int intIndex)
        {
            _ctChange = ctChange;
            _rowChange = rowChange;
            _intIndex = intIndex;
        }

        public RowChangeType Change
        {
            get { return _ctChange; }
        }

        public Row Row
        {
            get { return _rowChange; }
        }

        public int Index
        {
            get { return _intIndex; }
        }
    }
}
