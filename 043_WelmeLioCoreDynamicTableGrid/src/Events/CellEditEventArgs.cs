/*
 * Carries the column, row and editor of a cell edit. The column, row and editor are fixed at
 * construction, and ValueHandled stays settable so that a handler can report that it processed the
 * value.
 */
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.Grid.Editors;

namespace WelmeLio.Core.DynamicTable.Grid.Events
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

        public int Column { get { return _intColumn; } }
        public int Row { get { return _intRow; } }
        public ICellEditor Editor { get { return _iceEditor; } }
        /// <summary>
        /// Starts false and is the only member a handler can change.
        /// </summary>
        public bool ValueHandled { get { return _bValueHandled; } set { _bValueHandled = value; } }
    }
}
