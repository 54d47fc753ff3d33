/*
 * Describes a change to one cell by its kind, its numeric cell ID and the text it held before.
 * Values are set only through the internal Update, so the holder of an instance can refill it for
 * each change. Until Update runs, Change is the enum default, CellID is 0 and OldValue is null.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    public class CellChangedEventArgs
    {
        private CellChangedType _ctChange;
        private ulong _lnCellID;
        private string _objOldValue;

        public CellChangedType Change
        {
            get
            {
                return _ctChange;
            }
        }

        public ulong CellID
        {
            get
            {
                return _lnCellID;
            }
        }

        public string OldValue
        {
            get
            {
                return _objOldValue;
            }
        }

        internal void Update(CellChangedType ctChange, ulong lnulong, string objOldValue)
        {
            _ctChange = ctChange;
            _lnCellID = lnulong;
            _objOldValue = objOldValue;
        }
    }
}
