/*
 * Carries the column and row indexes of the cell being edited and the editor in use. ValueHandled
 * is the only writable member, a flag a handler can set to report that it dealt with the value.
 * The indexes and editor are fixed at construction.
 */
using WelmeLio.Core.DynamicTable.GUI.Editors;

namespace WelmeLio.Core.DynamicTable.GUI.Events
{
    public class CellEditEventArgs
    {
        private readonly int _intColumn;
        private readonly int _intRow;
        private ICellEditor _iceEditor;
        private bool _bValueHandled;

        public CellEditEventArgs(int intColumn, int intRow, ICellEditor iceEditor)
        {
            _intColumn = intColumn;
            _intRow = intRow;
            _iceEditor = iceEditor;
        }
        public int Column
        {
            get { return _intColumn; }
        }
        public int Row
        {
            get { return _intRow; }
        }
        public ICellEditor Editor
        {
            get { return _iceEditor; }
        }
        public bool ValueHandled
        {
            get { return _bValueHandled; }
            set { _bValueHandled = value; }
        }
    }
}
