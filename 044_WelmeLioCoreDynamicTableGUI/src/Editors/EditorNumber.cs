/*
 * Restricts a text editor to whole numbers held as long values, with empty text meaning no value.
 * Keystrokes go through ProcessKey before the base handler. Digits and control characters pass,
 * '-' and '+' or '=' toggle a leading minus without being inserted, and other characters are
 * dropped. Single-line mode is forced.
 */
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public class EditorNumber : EditorText
    {
        public override object CellValue
        {
            get
            {
                long lngReturn;

                // Text that is not an integer, or lies outside the long range, reads as null.
                if (long.TryParse(Text, out lngReturn) == true)
                    return lngReturn;
                return null;
            }
            set
            {
                // Only a boxed long is written; any other value, even a boxed int, clears the
                // text.
                long? lng = value as long?;
                if (lng != null)
                    Text = lng.Value.ToString();
                else
                    Text = string.Empty;
            }
        }
        public override string CellValueFormated
        {
            get { return Text; }
            // Unparseable text leaves the current text unchanged, unlike the CellValue setter,
            // which clears it.
            set
            {
                long lngParse;
                if (long.TryParse(value, out lngParse) == true)
                    Text = lngParse.ToString();
            }
        }
        public override void SetMultiline(bool bValue)
        {
            base.SetMultiline(false);
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            ProcessKey(e);
            base.OnKeyPress(e);
        }
        /// <summary>
        /// '-' puts a minus at the front and shifts the caret right so it stays beside the same
        /// digit; for example, caret 2 in "12" becomes caret 3 in "-12". '+' or '=' removes the
        /// minus and moves the caret back, unless the caret is already at 0.
        /// </summary>
        protected virtual void ProcessKey(KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case '-':
                    if (string.IsNullOrEmpty(Text) == true || Text[0] != '-')
                    {
                        int start = SelectionStart;
                        int len = SelectionLength;
                        Text = "-" + Text;
                        SelectionStart = start + 1;
                        SelectionLength = len;
                    }
                    break;
                case '+':
                case '=':
                    if (string.IsNullOrEmpty(Text) == false && Text[0] == '-')
                    {
                        int start = SelectionStart;
                        int len = SelectionLength;
                        Text = Text.Remove(0, 1);
                        if (start > 0)
                        {
                            SelectionStart = start - 1;
                            SelectionLength = len;
                        }
                    }
                    break;
            }
            // Marking sign characters as handled keeps them from being inserted where the caret
            // is, since the sign is already placed at the front.
            e.Handled = (char.IsDigit(e.KeyChar) == false && char.IsControl(e.KeyChar) == false);
        }
    }
}
