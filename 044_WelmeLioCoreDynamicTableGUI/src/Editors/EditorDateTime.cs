/*
 * Hosts a date and time value in a DateTimePicker for editing table cells, exposing it through the
 * ICellEditor members. The picker's checkbox stands for presence: unchecked means no value, so
 * CellValue yields null and CellValueFormated an empty string. Assigning a non-DateTime value or
 * unparseable text unchecks it. Key handling keeps paging and arrow keys inside the picker, and
 * FormMode decides whether Tab leaves it. EditorDate and EditorTime derive from it and override
 * the formats and value conversions.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public class EditorDateTime : DateTimePicker, ICellEditor
    {
        private bool _bFormMode;
        /// <summary>
        /// The display pattern joins the current culture's short date and long time patterns. The
        /// range is set to the picker's full minimum and maximum, the same bounds
        /// CellEditor.NeedsTextEditor checks before choosing this editor.
        /// </summary>
        public EditorDateTime()
        {
            ShowCheckBox = true;
            Format = DateTimePickerFormat.Custom;
            CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            MinDate = MinDateTime;
            MaxDate = MaxDateTime;
        }

        public bool FormMode
        {
            get { return _bFormMode; }
            set { _bFormMode = value; }
        }

        public virtual object CellValue
        {
            get
            {
                if (Checked == true)
                    return Value;
                return null;
            }
            // Any value that is not a boxed DateTime, including null, unchecks the picker and
            // leaves Value as it was.
            set
            {
                DateTime? dt = value as DateTime?;
                if (dt != null)
                {
                    Value = dt.Value;
                    Checked = true;
                }
                else
                    Checked = false;
            }
        }
        public virtual string CellValueFormated
        {
            get
            {
                if (Checked == true)
                    return Value.ToString("yyyy-MM-dd HH:mm:ss");
                return string.Empty;
            }
            set
            {
                DateTime dtEdit;

                // Parsing uses the current culture, so the invariant text that the getter
                // produces, as well as local formats, is accepted.
                if (DateTime.TryParse(value, out dtEdit) == true)
                {
                    Value = dtEdit;
                    Checked = true;
                }
                else
                    Checked = false;
            }
        }
        /// <summary>
        /// Returns a fixed height taken from the system caption button size, ignoring the font, the
        /// cell and the row line count.
        /// </summary>
        public int GetMinimumHeight(Graphics graphics, Rectangle rectCell, int intRowLines)
        {
            return SystemInformation.CaptionButtonSize.Height;
        }

        public virtual int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
        {
            SizeF sizef = SizeF.Empty;
            sizef = graphics.MeasureString("00/00/0000 00:00:00", Font);
            return (int)sizef.Width + SystemInformation.Border3DSize.Width * 2 + SystemInformation.VerticalScrollBarWidth * 3;
        }

        public virtual void Initialise(Control controlOwner, Font fontDisplay, Column colSource)
        {
            Font = fontDisplay;
            CalendarForeColor = controlOwner.ForeColor;
            CalendarMonthBackground = controlOwner.BackColor;
        }
        /// <summary>
        /// Does nothing; selectAll is ignored.
        /// </summary>
        public void PrepareForEdit(bool selectAll)
        {

        }

        /// <summary>
        /// Paging, Home, End and arrow keys stay with the editor whatever modifiers are held; for
        /// example, Shift+Left is masked to Left and returns true. Other keys go to the editor only
        /// when the grid does not want them.
        /// </summary>
        public bool WantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Prior:
                case Keys.Next:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    break;
            }
            return !dataGridViewWantsInputKey;
        }
        /// <summary>
        /// Only Shift is stripped here, so Ctrl+Left falls through to the base check, while
        /// Shift+Tab is treated like Tab. Tab counts as input outside form mode; in form mode it
        /// returns false and is left to move focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch ((keyData & ~Keys.Shift))
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                case Keys.Tab:
                    return (_bFormMode == false);
            }
            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// These explicit interface members forward to the control's own ValueChanged event and its
        /// size and Enabled properties.
        /// </summary>
        event EventHandler ICellEditor.ValueChanged
        {
            add { base.ValueChanged += value; }
            remove { base.ValueChanged -= value; }
        }
        int ICellEditor.Height
        {
            get { return Height; }
            set { Height = value; }
        }
        int ICellEditor.Width
        {
            get { return Width; }
            set { Width = value; }
        }
        bool ICellEditor.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}
