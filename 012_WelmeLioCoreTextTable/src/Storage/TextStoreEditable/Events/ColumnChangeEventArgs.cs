/*
 * Immutable record of a column change: its kind, the column's index and, for changes that have
 * one, its previous index. Constructors that omit an index fill in -1, so handlers must treat -1
 * as "not given".
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    public class ColumnChangeEventArgs
    {
        private readonly ColumnChangeType _ctChange;
        private readonly int _nIndex;
        private readonly int _nOldIndex;

        /// <summary>
        /// For changes that concern no single column; both indices are -1.
        /// </summary>
        public ColumnChangeEventArgs(ColumnChangeType ctChange)
            : this(ctChange, -1, -1)
        {
        }

        public ColumnChangeEventArgs(ColumnChangeType ctChange, int nIndex)
            : this(ctChange, nIndex, -1)
        {
        }

        public ColumnChangeEventArgs(ColumnChangeType ctChange, int nIndex, int nOldIndex)
        {
            _ctChange = ctChange;
            _nIndex = nIndex;
            _nOldIndex = nOldIndex;
        }

        public ColumnChangeType Change
        {
            get
            {
                return _ctChange;
            }
        }

        public int Index
        {
            get
            {
                return _nIndex;
            }
        }

        public int OldIndex
        {
            get
            {
                return _nOldIndex;
            }
        }
    }
}
