/*
 * Immutable row index for a mouse event on a row.
 */
namespace WelmeLio.Core.DynamicTable.Grid.Events
{
    public class RowMouseEventArgs
    {
        private readonly int _intRow;
        
        public RowMouseEventArgs(int intRow)
        {
            _intRow = intRow;
        }

        public int Row { get { return _intRow; } }
    }
}
