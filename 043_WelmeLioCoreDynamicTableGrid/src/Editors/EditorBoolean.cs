/*
 * ComboBox editor for nullable booleans with three items: a "-" entry for null at index 0, then
 * the true label and the false label. Initialise fills these items from the column format through
 * SetFormat. CellValue and CellValueFormated both translate between the selected index and a bool?
 * value. ValueChanged is raised on every selection change. Arrow and paging keys stay in the
 * editor, and Tab does too unless FormMode is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public class EditorBoolean
		: ComboBox, ICellEditor
	{
		/// <summary>
		/// Raised from OnSelectedValueChanged after the base handler, for both user and
		/// programmatic changes.
		/// </summary>
		public event EventHandler ValueChanged;

        /// <summary>
        /// When true, Tab is not an input key, so it moves focus on the form instead of reaching
        /// the editor.
        /// </summary>
        private bool _bFormMode = false;

		public EditorBoolean() 
		{
            DropDownStyle = ComboBoxStyle.DropDownList;
		}

        public bool FormMode
        {
            get { return _bFormMode; }
            set { _bFormMode = value; }
        }

		#region ICellEditor implementation
        #region ICellEditor Props
		/// <summary>
		/// Index 1 means true and index 2 means false. Any other index, including 0 or -1 for no
		/// selection, gives null.
		/// </summary>
		public object CellValue 
		{
			get 
            {
                switch (SelectedIndex)
                {
                    case 1: return (bool?)true;
                    case 2: return (bool?)false;
                }
                return null;
            }
			set 
            {
                // A boxed bool? with a value is a boxed bool, so a plain bool passes this test.
                // Null or any other type selects the "-" entry.
                if (value is Nullable<bool>)
                {
                    // Items are only filled by SetFormat during Initialise, so indexes 1 and 2
                    // exist only after Initialise has run.
                    SelectedIndex = ((bool?)value).Value ? 1 : 2;
                }
                else
                {
                    SelectedIndex = 0;
                }
            }
		}

        public string CellValueFormated
        {
            get
            {
                switch (SelectedIndex)
                {
                    // Returns bool.ToString ("True" or "False") and not the display label, so the
                    // setter's bool.TryParse can read it back.
                    case 1: return (true).ToString();
                    case 2: return (false).ToString();
                }
                return string.Empty; // Empty string, not null!
            }
            set
            {
                bool bValue;
                // Display labels such as "Yes" do not parse as bool, so they select the null entry
                // just like empty or null text.
                if (bool.TryParse(value, out bValue))
                {
                    SelectedIndex = bValue ? 1 : 2;
                }
                else
                {
                    SelectedIndex = 0;
                }
            }
        }
        #endregion
        #region ICellEditor Methods
        public int GetMinimumHeight(Graphics graphics, Rectangle rectCell, int intRowLines)
		{
            return SystemInformation.CaptionButtonSize.Height;
		}

		public int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
		{
            SizeF szMeasure = SizeF.Empty;
            // Only the default "Yes" label is measured, even when the format supplies other
            // labels. Borders on both sides and a scroll-bar width for the drop-down button are
            // added.
            szMeasure = graphics.MeasureString("Yes", Font);
            return ((int)szMeasure.Width)
				+ SystemInformation.Border3DSize.Width * 2
				+ SystemInformation.VerticalScrollBarWidth;
		}

		public void Initialise(Control controlOwner, Font fontDisplay, Column colSource)
		{
            // The items are rebuilt from the format before the font and the owner's colours are
            // applied.
            SetFormat(colSource.Format);
            Font = fontDisplay;
			ForeColor = controlOwner.ForeColor;
			BackColor = controlOwner.BackColor;
		}

		public void PrepareForEdit(bool selectAll)
		{
		}

		/// <summary>
		/// Paging and arrow keys always stay with the editor. Any other key goes to the editor only
		/// when the grid does not want it.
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
        #region ICellEditor Properties And Events
        int ICellEditor.Height { get { return Height; } set { Height = value; } }
        int ICellEditor.Width { get { return Width; } set { Width = value; } }
        bool ICellEditor.Enabled { get { return Enabled; } set { Enabled = value; } }
        #endregion
        #endregion

        #region Control Overrides
        protected override bool IsInputKey(Keys keyData)
		{
            // Shift is masked out, so Shift+Tab and Shift+arrows are treated like the plain keys.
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

        #region ComboBox Overrides
        protected override void OnSelectedValueChanged(EventArgs e)
		{
			base.OnSelectedValueChanged(e);
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
        #endregion

        private void SetFormat(string strFormat)
        {
            // The format is split on ';'. With three or more parts, parts 1 and 2 become the
            // labels and part 0 is skipped. With exactly two parts, parts 0 and 1 are used.
            // Otherwise the labels are Yes and No. For example, "On;Off" gives items -, On, Off.
            string[] strPossible = strFormat.Split(new char[] { ';' });
            Items.Clear();
            Items.Add("-"); // NULL option
            if (strPossible.Length > 1)
            {
                int intTrue = strPossible.Length > 2 ? 1 : 0;
                int intFalse = strPossible.Length > 2 ? 2 : 1;
                Items.Add(strPossible[intTrue]);
                Items.Add(strPossible[intFalse]);
            }
            else
            {
                Items.Add("Yes");
                Items.Add("No");
            }
        }
	}
}
