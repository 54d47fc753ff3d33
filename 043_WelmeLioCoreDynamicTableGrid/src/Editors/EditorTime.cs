/*
 * Time-only variant of EditorDateTime shown as an up-down picker. The picker holds the time on a
 * fixed date inside its range. Values read out carry the time of day on DateTime.MinValue's date,
 * so only the time of day matters and a read value can be written back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public class EditorTime : EditorDateTime
    {
        public EditorTime()
        {
            Format = DateTimePickerFormat.Time;
            ShowUpDown = true;
        }

        #region ICellEditor Props
        public override object CellValue
        {
            get 
            {
                if (Checked == true)
                {
                    // The date part of the result is always DateTime.MinValue's, so 13:45 comes
                    // out as DateTime.MinValue plus 13 hours 45 minutes.
                    DateTime dtTime = DateTime.MinValue;
                    return dtTime.Add(Value.TimeOfDay);
                }
                return null;
            }
            set
            {
                if (value is Nullable<DateTime>)
                {
                    // The incoming date is dropped and only its TimeOfDay is added to a fixed
                    // date, which keeps Value inside the picker's range.
                    DateTime dtFakeDate = new DateTime(2000, 1, 1);
                    Value = dtFakeDate.Add(((DateTime?)value).Value.TimeOfDay);
                    Checked = true;
                }
                else
                {
                    Checked = false;
                }
            }
        }

        public override string CellValueFormated
        {
            get 
            {
                if (Checked == true)
                {
                    DateTime dtTime = DateTime.MinValue;
                    dtTime = dtTime.Add(Value.TimeOfDay);
                    // Uses the same fixed pattern as EditorDateTime, so the date part of the text
                    // is always DateTime.MinValue's date.
                    return dtTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return string.Empty; // Return empty string, not null
            }
            set 
            {
                DateTime dtNew;
                // Accepts the getter's own output, as only the time of day is used. Failure
                // unchecks the box but keeps the previous time.
                if (DateTime.TryParse(value, out dtNew))
                {
                    // As in the CellValue setter, only TimeOfDay is kept and Checked is set.
                    Value = new DateTime(2000, 1, 1).Add(dtNew.TimeOfDay);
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
            // Width of a sample time plus borders and two scroll-bar widths for the checkbox and
            // the up-down buttons.
            szMeasure = graphics.MeasureString("00:00:00", Font);
            return ((int)szMeasure.Width)
                + SystemInformation.Border3DSize.Width * 2
                + SystemInformation.VerticalScrollBarWidth * 2;
        }
        #endregion
    }
}
