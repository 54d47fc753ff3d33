/*
 * Extends the whole-number editor to decimal values, parsing and writing text with the current
 * culture and letting the decimal separator through the key filter. The separator is taken from
 * the culture's currency format rather than its number format.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public class EditorDecimal : EditorNumber
    {
        /// <summary>
        /// This default of '.' is always replaced in the constructor by the culture's separator.
        /// </summary>
        private readonly char _cDecimal = '.';

        public EditorDecimal()
        {
            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            _cDecimal = nfi.CurrencyDecimalSeparator[0];
        }

        public override object CellValue
        {
            get
            {
                decimal lngReturn;

                if (decimal.TryParse(Text, out lngReturn) == true)
                    return lngReturn;
                return null;
            }
            set
            {
                decimal? lng = value as decimal?;
                if (lng != null)
                    Text = lng.Value.ToString(CultureInfo.CurrentCulture);
                else
                    Text = string.Empty;
            }
        }

        public override string CellValueFormated
        {
            get { return Text; }
            set
            {
                decimal lngParse;
                if (decimal.TryParse(value, out lngParse) == true)
                    Text = lngParse.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// The base filter marks the separator as handled because it is not a digit; this method
        /// allows it again. It first deletes any existing separator, so typing it moves the point
        /// to the caret instead of adding a second one. For example, typing '.' at the end of
        /// "1.50" removes the old point, the caret moves from 4 to 3, and the result is "150.".
        /// </summary>
        protected override void ProcessKey(KeyPressEventArgs e)
        {
            base.ProcessKey(e);
            if (e.KeyChar == _cDecimal)
            {
                int intDecimal = Text.IndexOf(_cDecimal);
                if (intDecimal != -1)
                {
                    int start = SelectionStart;
                    int len = SelectionLength;
                    Text = Text.Remove(intDecimal, 1);
                    SelectionStart = start - (intDecimal < start ? 1 : 0);
                    SelectionLength = len;
                }
                e.Handled = false;
            }
        }
    }
}
