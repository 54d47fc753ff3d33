/*
 * Has the same shape as ColumnChangeEventArgs but covers changes to the column view: a kind, an
 * index and a former index. Each index is -1 when the constructor used does not supply it.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    public class ColumnViewChangedEventArgs
    {
        private readonly ColumnViewChangeType _ctChange;
        private readonly int _nIndex;
        private readonly int _nOldIndex;

        public ColumnViewChangedEventArgs(ColumnViewChangeType ctChange)
            : this(ctChange, -1, -1)
        {
        }

        /// <summary>
        /// Takes the index only; OldIndex stays -1, which handlers can read as "no previous
        /// position".
        /// </summary>
        public ColumnViewChangedEventArgs(ColumnViewChangeType ctChange, int nIndex)
            : this(ctChange, nIndex, -1)
        {
        }

        public ColumnViewChangedEventArgs(ColumnViewChangeType ctChange, int nIndex, int oldIndex)
        {
            _ctChange = ctChange;
            _nIndex = nIndex;
            _nOldIndex = oldIndex;
        }

        public ColumnViewChangeType Change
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
