/*
 * DateTimePicker editor for nullable date-time cells, where the picker's checkbox stands for null:
 * unchecked reads as null or an empty string. The display follows the current culture, but
 * CellValueFormated always uses a fixed sortable pattern. EditorDate and EditorTime derive from it
 * and override the format, the value properties and the minimum width. The picker's own
 * ValueChanged event is exposed as the ICellEditor event.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public class EditorDateTime
		: DateTimePicker, ICellEditor
	{
        private bool _bFormMode = false;

		public EditorDateTime() 
		{
            // The checkbox is the only way to represent null here; without it a cell could not be
            // cleared.
            ShowCheckBox = true;
            Format = DateTimePickerFormat.Custom;
            // Shows the culture's short date followed by its long time, so the seconds are
            // visible.
            CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
                + " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            // Widens the range to the picker's full limits. CellEditor.NeedsTextEditor routes
            // dates outside these limits to a text editor so they never reach Value.
            MinDate = DateTimePicker.MinDateTime;
            MaxDate = DateTimePicker.MaxDateTime;
		}

        public bool FormMode
        {
            get { return _bFormMode; }
            set { _bFormMode = value; }
        }

		#region ICellEditor implementation
        #region ICellEditor Properties
        /// <summary>
        /// The getter returns Value only while the box is checked. In the setter, a boxed DateTime
        /// sets Value and checks the box. Null or any other type only unchecks it, and the previous
        /// Value remains underneath.
        /// </summary>
        public virtual object CellValue 
		{
			get 
            {
				if(Checked == true)
					return Value;
                return null;
			}
			set 
            {
                if (value is Nullable<DateTime>)
                {
                    Value = ((DateTime?)value).Value;
                    Checked = true;
                }
                else
                {
                    Checked = false;
                }
            }
		}

        public virtual string CellValueFormated
        {
            get
            {
                if (Checked == true)
                    return Value.ToString("yyyy-MM-dd HH:mm:ss");
                return string.Empty; // Return empty string, not null
            }
            set 
            {
                DateTime dtNew;
                // Parsing uses the current culture. On failure the box is unchecked but Value
                // keeps its last date.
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
        public int GetMinimumHeight(Graphics graphics, Rectangle rectCell, int intRowLines)
		{
            return SystemInformation.CaptionButtonSize.Height;
		}

        public virtual int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
		{
            SizeF szMeasure = SizeF.Empty;
            szMeasure = graphics.MeasureString("00/00/0000 00:00:00", Font);
            // Width of a sample date and time plus borders and three scroll-bar widths for the
            // checkbox and the picker buttons.
            return ((int)szMeasure.Width)
				+ SystemInformation.Border3DSize.Width * 2
				+ SystemInformation.VerticalScrollBarWidth * 3;
		}

		public virtual void Initialise(Control controlOwner, Font fontDisplay, Column colSource)
		{
			Font = fontDisplay;
			// Only the calendar drop-down colours are taken from the owner, not the control's own
			// ForeColor or BackColor.
			CalendarForeColor = controlOwner.ForeColor;
			CalendarMonthBackground = controlOwner.BackColor;
		}

		public void PrepareForEdit(bool selectAll) 
		{
		}

		/// <summary>
		/// Paging and arrow keys always stay with the editor. Other keys reach it only when the
		/// grid does not want them.
		/// </summary>
		public bool WantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.End:
				case Keys.Home:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					return true;
			}
			return !dataGridViewWantsInputKey;
		}
		#endregion
        #region CalendarEditor Properties And Events
        /// <summary>
        /// DateTimePicker already declares ValueChanged, so the interface event is wired to it
        /// explicitly instead of declaring a new one.
        /// </summary>
        event EventHandler ICellEditor.ValueChanged { add { ValueChanged += value; } remove { ValueChanged -= value; } }
        int ICellEditor.Height { get { return Height; } set { Height = value; } }
        int ICellEditor.Width { get { return Width; } set { Width = value; } }
        bool ICellEditor.Enabled { get { return Enabled; } set { Enabled = value; } }
        #endregion
        #endregion

        #region DateTimePicker Overrides
        protected override bool IsInputKey(Keys keyData)
		{
            // Shift is masked out, so Shift+Tab behaves like Tab and follows FormMode.
            switch(keyData & ~Keys.Shift)
            {
                case Keys.Tab:
                    // Handle tab only when not in form mode.
                    return !_bFormMode;
                case Keys.Up:
                case Keys.Left:
                case Keys.Right:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
		}
        #endregion
	}
}
