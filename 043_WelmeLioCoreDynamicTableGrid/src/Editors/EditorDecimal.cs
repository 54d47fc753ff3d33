/*
 * Decimal version of the numeric text editor. It parses and formats with the current culture and
 * lets the decimal separator be typed. It inherits the sign handling and digit-only filtering of
 * EditorNumber.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public class EditorDecimal : EditorNumber
    {
        /// <summary>
        /// Replaced in the constructor by the first character of the culture's currency decimal
        /// separator.
        /// </summary>
        private readonly char _cDecimal = '.';
        public EditorDecimal()
        {
            NumberFormatInfo nfiFormat = CultureInfo.CurrentCulture.NumberFormat;
            _cDecimal = nfiFormat.CurrencyDecimalSeparator[0];
        }

        #region ICellEditor Properties
        public override object CellValue
        {
            get 
            {
                decimal fVal;
                // Parses with the current culture. Empty or invalid text gives null, so a blank
                // cell is not stored as zero.
                if (decimal.TryParse(Text, out fVal))
                    return fVal;
                return null; // Return null, not 0m
            }
            set
            {
                // Only a boxed decimal is accepted. Null or other numeric types, such as a double,
                // clear the text.
                if(value is Nullable<decimal>)
                    Text = ((decimal?)value).Value.ToString(CultureInfo.CurrentCulture);
                else
                    Text = string.Empty;
            }
        }

        public override string CellValueFormated
        {
            get { return Text; }
            set 
            {
                decimal fVal;
                // Unparsable input leaves the current text untouched instead of clearing it.
                if (decimal.TryParse(value, out fVal))
                {
                    Text = fVal.ToString(CultureInfo.CurrentCulture);
                }
            }
        }
        #endregion

        /// <summary>
        /// The base call marks the separator as handled like any non-digit. Here any existing
        /// separator is removed, the caret is shifted left if it sat after it, and Handled is reset
        /// so the TextBox inserts the new one. For example, "1.25" with the caret at 4 becomes
        /// "125" with the caret at 3, then "125.".
        /// </summary>
        protected override void ProcessKey(KeyPressEventArgs e)
        {
            base.ProcessKey(e);
            if (e.KeyChar == _cDecimal)
            {
                int intDecIdx = Text.IndexOf(_cDecimal);
                if (intDecIdx != -1)
                {
                    int intSel = SelectionStart;
                    int intSelLen = SelectionLength;
                    Text = Text.Remove(intDecIdx, 1);
                    SelectionStart = intSel - (intDecIdx < intSel ? 1 : 0);
                    SelectionLength = intSelLen;
                }
                e.Handled = false;
            }
        }                
    }
}
