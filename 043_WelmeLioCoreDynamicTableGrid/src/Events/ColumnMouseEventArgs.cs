/*
 * Immutable column index together with the modifier keys held during a column mouse event, so
 * handlers can tell plain clicks from Ctrl or Shift clicks.
 */
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.Grid.Events
{
    public class ColumnMouseEventArgs
    {
        private readonly int _intColumn;
        private readonly Keys _keyModifier;

        public ColumnMouseEventArgs(int intColumn, Keys keyModifier)
        {
            _intColumn = intColumn;
            _keyModifier = keyModifier;
        }

        public int Column { get { return _intColumn; } }
        public Keys ModifierKeys { get { return _keyModifier; } }
    }
}
