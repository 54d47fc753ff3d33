/*
 * Reports a column index together with the modifier keys, both fixed at construction, so handlers
 * can tell a plain click from one with Shift or Control held.
 */
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Events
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

        public int Column
        {
            get { return _intColumn; }
        }
        public Keys ModifierKeys
        {
            get { return _keyModifier; }
        }
    }
}
