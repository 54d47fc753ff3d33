/*
 * Carries only a row index, set once in the constructor and read through Row.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Events
{
    public class RowMouseEventArgs
    {
        private readonly int _intRow;

        public RowMouseEventArgs(int intRow)
        {
            _intRow = intRow;
        }
        public int Row
        {
            get { return _intRow; }
        }
    }
}
