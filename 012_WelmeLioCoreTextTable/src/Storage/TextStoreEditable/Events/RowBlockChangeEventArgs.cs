/*
 * Reports one kind of change over a block of rows, identified by their ulong IDs.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events
{
    public class RowBlockChangeEventArgs
    {
        private readonly RowBlockChangeType _ctChange;
        private readonly IEnumerable<ulong> _arowChanged;

        public RowBlockChangeEventArgs(RowBlockChangeType ctChange, IEnumerable<ulong> arowChanged)
        {
            _ctChange = ctChange;
            // Keeps the sequence reference as passed, without copying. Handlers see any later
            // change to it, and a lazy query runs again on each enumeration.
            _arowChanged = arowChanged;
        }

        public RowBlockChangeType Change
        {
            get { return _ctChange; }
        }

        public IEnumerable<ulong> Rows
        {
            get { return _arowChanged; }
        }
    }
}
