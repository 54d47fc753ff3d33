/*
 * Immutable column and row indexes identifying the cell a mouse event concerns.
 */
namespace WelmeLio.Core.DynamicTable.Grid.Events
{
    public class CellMouseEventArgs
    {
        private readonly int _intColumn;
        private readonly int _intRow;

        public CellMouseEventArgs(int intColumn, int intRow)
        {
            _intColumn = intColumn;
            _intRow = intRow;
        }

        public int Column { get { return _intColumn; } }
        public int Row { get { return _intRow; } }
    }
}
