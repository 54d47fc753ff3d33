/*
 * TextBox editor for string cells and the base of the numeric editors, where empty text maps to
 * null. Multiline mode is driven by MinimumHeightLines through SetMultiline, which switches scroll
 * bars, Return and Tab acceptance, wrapping and AutoSize together. The minimum height and width
 * come from the line count and the cell size. ValueChanged fires on every text change.
 * SelectionLengthChanged fires when mouse or key events leave a different selection length.
 * Initialise must run with the owner control and font before editing, and PrepareForEdit places
 * the caret.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
	public class EditorText
		: TextBox, ICellEditor
	{
		public event EventHandler ValueChanged;
		/// <summary>
		/// Raised only when the selection length differs from the last value seen by
		/// CheckSelectionLength.
		/// </summary>
		public event EventHandler SelectionLengthChanged;

		/// <summary>
		/// Minimum number of visible lines; any value above 1 switches the box to multiline.
		/// </summary>
		private int _intMinHeightLines = 1;
		/// <summary>
		/// Starts at -1, which SelectionLength never equals, so the first check always raises the
		/// event.
		/// </summary>
		private int _intLastSelLen = -1;
        private bool _bFormMode = false;

		public EditorText() 
		{
            BorderStyle = BorderStyle.Fixed3D;			
			Margin = new Padding(0, 0, 0, 0);
			Padding = new Padding(0, 0, 0, 0);
			ShortcutsEnabled = true;
			// This is a virtual call, so an override such as EditorNumber's already runs during
			// construction.
			SetMultiline(false);
		}

        public bool FormMode
        {
            get { return _bFormMode; }
            set { _bFormMode = value; }
        }

		#region User Properties
		public int MinimumHeightLines
		{
			get { return _intMinHeightLines; }
			set 
			{ 
				_intMinHeightLines = value;
				// A value of 1 or less also turns multiline off, even if it was switched on
				// earlier.
				SetMultiline(_intMinHeightLines > 1);
			}
		}
		#endregion

		#region ICellEditor implementation
		#region ICellEditor Properties
        public virtual object CellValue 
		{
			get 
            {
				// Empty text gives null, so a cleared cell stores null rather than an empty
				// string.
				if(Text.Length > 0)
					return Text;
                return null;
			}
			set 
            {
                if (value is string)
                {
                    // Strings are passed through LineBreak.RepairFormat before being shown. Null
                    // or any non-string value clears the text.
                    Text = LineBreak.RepairFormat(value as string);
                }
                else
                {
                    Text = string.Empty;
                }
            }
		}

        public virtual string CellValueFormated
        {
            get 
            { 
                // The cast holds because this CellValue returns only a string or null. Subclasses
                // that return numbers override this property as well.
                return ((string)CellValue) ?? string.Empty; // Return empty string, not null 
            }
            set 
            { 
                // Goes through CellValue, so an empty string clears the text and line breaks are
                // repaired the same way.
                CellValue = value; 
            }
        }
        #endregion
        #region ICellEditor Methods
        public virtual int GetMinimumHeight(Graphics graphics, Rectangle rectCell, int intRowLines)
		{
			int nMinHeight = 0;
			// Uses the larger of the editor's own minimum and the row's line count. A single line
			// returns 0, leaving the height to the caller. For example, FontHeight 13 with 3 lines
			// gives 39, plus a scroll-bar height when multiline, plus two 3D borders.
			int intLines = Math.Max(_intMinHeightLines, intRowLines);
			if(intLines > 1)
			{
				nMinHeight = FontHeight * intLines;
				if(Multiline)
					nMinHeight += SystemInformation.HorizontalScrollBarHeight;
				nMinHeight += SystemInformation.Border3DSize.Height * 2;
			}
			return nMinHeight;
		}

		public virtual int GetMinimumWidth(Graphics graphics, Rectangle rectCell)
		{
			// The cell width plus three 3D border widths, with room for a vertical scroll bar when
			// there is more than one line.
			int nMinWidth = rectCell.Width
				+ SystemInformation.Border3DSize.Width * 3;
			if(_intMinHeightLines > 1 || Multiline)
				nMinWidth += SystemInformation.VerticalScrollBarWidth;
			return nMinWidth;
		}

        public virtual void Initialise(Control editorGridView, Font fontDisplay, Column colSource)
		{
            if (colSource == null)
            {
                WordWrap = true;
                TextAlign = HorizontalAlignment.Left;
            }
            else
            {
                // Wraps unless AllowWrap is false. A missing alignment is treated as Left.
                WordWrap = colSource.AllowWrap != false;
                TextAlign = TranslateAlignment(colSource.Alignment ?? Column.HAlignment.Left);
            }
            Font = fontDisplay;
			ForeColor = editorGridView.ForeColor;
		}

		/// <summary>
		/// With selectAll true, typing replaces the whole value; otherwise the caret goes to the
		/// end to append.
		/// </summary>
		public void PrepareForEdit(bool selectAll) 
		{
			if(selectAll)
			{
				SelectAll();
			}
			else
			{
				SelectionStart = this.Text.Length;
			}
		}

		/// <summary>
		/// Navigation keys and Delete always stay in the editor. Shift+Tab stays only when
		/// multiline, and Shift+Enter only when multiline with AcceptsReturn. Plain Tab, plain
		/// Enter and all other keys stay only if the grid does not want them.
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
				case Keys.Delete:
					return true;
				case Keys.Tab:
				{
					if ((keyData & Keys.Shift) != Keys.None)
						return this.Multiline;
					break;
				}
				case Keys.Enter:
				{
					if ((keyData & Keys.Shift) != Keys.None)
						return this.Multiline && this.AcceptsReturn;
					break;
				}
			}
			return !dataGridViewWantsInputKey;
		}
		#endregion
        #region Editor Binding Events
        protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			CheckSelectionLength();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			CheckSelectionLength();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
            // Ctrl+A is turned into SelectAll before the base handling, and the selection check
            // that follows reports the new length.
            if (e.KeyData == (Keys.Control | Keys.A))
            {
                SelectAll();
            }
			base.OnKeyDown(e);
			CheckSelectionLength();
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			CheckSelectionLength();
		}

		/// <summary>
		/// Checks to see if the selection has changed, and if it has then fire event.
		/// </summary>
		private void CheckSelectionLength()
		{    
			if(_intLastSelLen != SelectionLength)
			{
                _intLastSelLen = SelectionLength;
				if(SelectionLengthChanged != null)
					SelectionLengthChanged(this, EventArgs.Empty);
			}
		}
        #endregion

		public virtual void SetMultiline(bool bValue)
		{
			// Multiline is set first and then read back. Both branches set every related property,
			// so switching back restores the single-line settings. AutoSize is off in multiline so
			// the height can be set from GetMinimumHeight.
			this.Multiline = bValue;
			if (Multiline)
            {
                ScrollBars = ScrollBars.Both;
				Multiline = true;
				AcceptsReturn = true;
				AcceptsTab = true;
				WordWrap = true;
				AutoSize = false;
			}
            else
            {
                ScrollBars = ScrollBars.None;
                Multiline = false;
                AcceptsReturn = false;
                AcceptsTab = false;
                WordWrap = false;
                AutoSize = true;
            }
        }
        #region ICellEditor Properties And Events
        int ICellEditor.Height { get { return Height; } set { Height = value; } }
        int ICellEditor.Width { get { return Width; } set { Width = value; } }
        bool ICellEditor.Enabled { get { return Enabled; } set { Enabled = value; } }
        #endregion
        #endregion
        #region TextBox Overrides
        protected override bool IsInputKey(Keys keyData)
		{
            // Shift is masked out, so Shift+Tab also follows FormMode, and arrows are always input
            // keys.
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
		
        /// <summary>
        /// Fires for programmatic changes too, including the CellValue setters.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if(ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
        #endregion

        /// <summary>
        /// Left and any value not listed fall through to HorizontalAlignment.Left.
        /// </summary>
        private static HorizontalAlignment TranslateAlignment(Column.HAlignment align)
        {
            switch (align)
            {
                case Column.HAlignment.Left: break;
                case Column.HAlignment.Center: return HorizontalAlignment.Center;
                case Column.HAlignment.Right: return HorizontalAlignment.Right;
            }
            return HorizontalAlignment.Left;
        }
	}
}
