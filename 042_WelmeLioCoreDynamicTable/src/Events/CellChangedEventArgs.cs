
namespace WelmeLio.Core.DynamicTable.Events
{
    /// <summary>
    /// Defines the arguments to communicate changes to cells
    /// </summary>
    public class CellChangedEventArgs
    {
        private CellChangedType _ctChange;
        private ulong _lnCellID;
        private object _objOldValue;

        /// <summary>
        /// Gets the change type
        /// </summary>
        /// <value>The type of the change.</value>
        public CellChangedType Change
        {
            get { return _ctChange; }
        }

        /// <summary>
        /// Gets the cell ID
        /// </summary>
        /// <value>The long.</value>
        public ulong CellID
        {
            get { return _lnCellID; }
        }

        /// <summary>
        /// Gets the old value
        /// </summary>
        /// <value>The old value.</value>
        public object OldValue
        {
            get { return _objOldValue; }
        }

        /// <summary>
        /// The instance is updated in place, so a handler that keeps it past the event will see
        /// later changes. Copy the values if they are needed afterwards.
        /// </summary>
        internal void Update(CellChangedType ctChange, ulong lnulong, object objOldValue)
        {
            _ctChange = ctChange;
            _lnCellID = lnulong;
            _objOldValue = objOldValue;
        }
    }
}
