/*
 * Narrows the date-time editor to a time of day, shown with an up-down spinner. The picker stores
 * the time on a fixed anchor date, while values and text handed out carry the same time on
 * DateTime.MinValue. Because of this, callers never see the picker's internal date.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public class EditorTime : EditorDateTime
        {
            public EditorTime()
            {
                Format = DateTimePickerFormat.Time;
                ShowUpDown = true;
            }

            /// <summary>
            /// For example, a checked picker at 14:30 yields DateTime.MinValue plus 14:30, whatever
            /// date the picker holds.
            /// </summary>
            public override object CellValue
            {
                get
                {
                    if (Checked == true)
                    {
                        DateTime dtTime = DateTime.MinValue;
                        return dtTime.Add(Value.TimeOfDay);
                    }
                    return null;
                }
                set
                {
                    DateTime? dt = value as DateTime?;
                    if (dt != null)
                    {
                        // The anchor date lies inside the picker's range, while DateTime.MinValue
                        // falls below DateTimePicker.MinDateTime and could not be set directly.
                        DateTime dtTime = new DateTime(2000, 1, 1);
                        Value = dtTime.Add(dt.Value.TimeOfDay);
                        Checked = true;
                    }
                    else
                        Checked = false;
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
                        // The text always begins with the DateTime.MinValue date, followed by the
                        // time in 24-hour form.
                        return dtTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    return string.Empty;
                }
                set
                {
                    DateTime dtEdit;

                    // Only the time of day is kept; any parsed date part is dropped. A successful
                    // parse checks the editor.
                    if (DateTime.TryParse(value, out dtEdit) == true)
                    {
                        Value = new DateTime(2000, 1, 1).Add(dtEdit.TimeOfDay);
                        Checked = true;
                    }
                    else
                        Checked = false;
                }
            }
            /// <summary>
            /// Measures only a time sample, plus two 3D border widths and two scroll-bar widths.
            /// </summary>
            public override int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
            {
                SizeF sizef = SizeF.Empty;
                sizef = graphics.MeasureString("00:00:00", Font);
                return (int)sizef.Width + SystemInformation.Border3DSize.Width * 2 + SystemInformation.VerticalScrollBarWidth * 2;
            }
        }
    }
