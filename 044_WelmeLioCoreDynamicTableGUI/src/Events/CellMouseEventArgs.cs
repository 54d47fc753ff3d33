/*
 * Carries the column and row indexes for a cell mouse event, set once in the constructor and never
 * changed.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Events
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
        public int Column
        {
            get { return _intColumn; }
        }
        public int Row
        {
            get { return _intRow; }
        }
    }
}
