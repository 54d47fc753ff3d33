/*
 * Narrows the date-time picker editor to a date alone, with a short display format, a date-only
 * text form and a narrower minimum width. The checkbox still marks whether a value is present, as
 * in the base editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public class EditorDate : EditorDateTime
    {
        public EditorDate()
        {
            Format = DateTimePickerFormat.Short;
        }
        public override string CellValueFormated
        {
            get
            {
                if (Checked == true)
                    return Value.ToString("yyyy-MM-dd");
                return string.Empty;
            }
            set
            {
                DateTime dtEdit;

                // Text that cannot be parsed clears the value by unchecking it. A successful parse
                // checks it.
                if (DateTime.TryParse(value, out dtEdit) == true)
                {
                    Value = dtEdit;
                    Checked = true;
                }
                else
                    Checked = false;
            }
        }

        public override int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
        {
            SizeF sizef = SizeF.Empty;
            sizef = graphics.MeasureString("00/00/0000", Font);
            // Uses the sample text's width plus two 3D border widths and two scroll-bar widths;
            // the base editor adds a third scroll-bar width for its longer sample.
            return (int)sizef.Width + SystemInformation.Border3DSize.Width * 2 + SystemInformation.VerticalScrollBarWidth * 2;

        }
    }
}
