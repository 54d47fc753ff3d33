/*
 * Date-only variant of EditorDateTime, using the short date format, a date-only formatted value
 * and a narrower minimum width. CellValue is inherited, so the picker's Value is returned with
 * whatever time part it holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public class EditorDate : EditorDateTime
    {
        public EditorDate()
        {
            Format = DateTimePickerFormat.Short;
        }

        #region ICellEditor Properties
        public override string CellValueFormated
        {
            get 
            {
                // An unchecked box means no value and gives an empty string. A checked box gives a
                // culture-independent year-month-day string.
                if (Checked == true)
                    return Value.ToString("yyyy-MM-dd");
                return string.Empty; // Return empty string, not null
            }
            set
            {
                DateTime dtNew;
                // Parsed with the current culture. A time in the text is kept in Value even though
                // only the date is shown and formatted. Failure unchecks the box but leaves Value
                // unchanged.
                if (DateTime.TryParse(value, out dtNew))
                {
                    Value = dtNew;
                    Checked = true;
                }
                else
                {
                    Checked = false;
                }
            }
        }
        #endregion

        #region ICellEditor Methods
        public override int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
        {
            SizeF szMeasure = SizeF.Empty;
            // Width of a sample short date plus borders and two scroll-bar widths for the checkbox
            // and the drop-down button.
            szMeasure = graphics.MeasureString("00/00/0000", Font);
            return ((int)szMeasure.Width)
                + SystemInformation.Border3DSize.Width * 2
                + SystemInformation.VerticalScrollBarWidth * 2;
        }
        #endregion
    }
}
