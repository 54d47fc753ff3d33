/*
 * Single-line text editor for whole numbers held as long. Every key press goes through ProcessKey
 * before the TextBox sees it. Only digits and control characters are inserted. '+' or '=' remove a
 * leading minus and '-' adds one, wherever the caret is. EditorDecimal extends ProcessKey.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public class EditorNumber : EditorText
    {
        public EditorNumber()
        {
        }

        #region ICellEditor Properties
        /// <summary>
        /// Text that is empty, non-integer or outside the long range reads as null. The setter
        /// shows only a boxed long; an int or any other type fails the long? test and clears the
        /// text.
        /// </summary>
        public override object CellValue
        {
            get 
            {
                long intVal;
                if (long.TryParse(Text, out intVal))
                    return intVal;
                return null; // Return null, not 0
            }
            set
            {
                if (value is Nullable<long>)
                    Text = ((long?)value).Value.ToString();
                else
                    Text = string.Empty;
            }
        }

        public override string CellValueFormated
        {
            get { return Text; }
            set 
            {
                long intVal;
                // Valid input is normalised, for example "007" becomes "7". Invalid input leaves
                // the text unchanged.
                if (long.TryParse(value, out intVal))
                {
                    Text = intVal.ToString();
                }
            }
        }
        #endregion

		/// <summary>
		/// Ignores the argument and forces a single line, so MinimumHeightLines above 1 cannot make
		/// this editor multiline.
		/// </summary>
		public override void SetMultiline(bool bValue)
		{
			base.SetMultiline(false);
		}

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // ProcessKey runs first so that Handled is already set when the base TextBox decides
            // whether to insert the character.
            ProcessKey(e);
            base.OnKeyPress(e);
        }

        protected virtual void ProcessKey(KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case '+':
                case '=':
                    {
                        // Removes a leading minus and moves the caret one step left so it stays on
                        // the same digit. With the caret at 0, it is left where setting Text puts
                        // it.
                        if (!string.IsNullOrEmpty(Text) && Text[0] == '-')
                        {
                            int intSel = SelectionStart;
                            int intSelLen = SelectionLength;
                            Text = Text.Remove(0, 1);
                            if (intSel > 0)
                            {
                                SelectionStart = intSel - 1;
                                SelectionLength = intSelLen;
                            }
                        }
                    }
                    break;
                case '-':
                    {
                        // Adds a minus only if there is none, so pressing '-' again does not
                        // toggle the sign. For example, "12" with the caret at 2 becomes "-12"
                        // with the caret at 3.
                        bool bAdd = true;
                        if (!string.IsNullOrEmpty(Text))
                            bAdd = (Text[0] != '-');
                        if (bAdd)
                        {
                            int intSel = SelectionStart;
                            int intSelLen = SelectionLength;
                            Text = "-" + Text;
                            SelectionStart = intSel + 1;
                            SelectionLength = intSelLen;
                        }
                    }
                    break;
            }
            // '+', '=', '-', letters and separators are all suppressed here. Only digits and
            // control characters such as Backspace are inserted by the TextBox.
            e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
        }
    }
}
