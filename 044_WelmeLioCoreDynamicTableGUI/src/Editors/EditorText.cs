/*
 * A text cell editor on a TextBox that switches between a single-line and a multi-line setup. The
 * text is the cell value, and empty text reads as null. MinimumHeightLines and SetMultiline choose
 * the setup, and GetMinimumHeight and GetMinimumWidth use it to size the cell. The mouse and key
 * overrides call CheckSelectionLength, which raises SelectionLengthChanged only when the selected
 * length differs from the last length it saw. TextChanged raises ValueChanged.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.DynamicTable.GUI.Editors {
  public class EditorText : TextBox, ICellEditor {
    public EditorText () {
      this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Padding = new System.Windows.Forms.Padding(0);
      this.ShortcutsEnabled = true;
      this.SetMultiline(false);
    }

    public event EventHandler ValueChanged;

    private bool _bFormMode;
    public bool FormMode {
      get { return _bFormMode; }
      set { _bFormMode = value; }
    }

    /// <summary>
    /// Any value above 1 switches the box to multi-line when the property is set.
    /// </summary>
    private int _intMinHeightLines = 1;
    public int MinimumHeightLines {
      get { return _intMinHeightLines; }
      set {
        _intMinHeightLines = value;
        SetMultiline((_intMinHeightLines > 1));
      }
    }

    public event EventHandler SelectionLengthChanged;
    /// <summary>
    /// Starts at -1, which no selection length can equal, so the first check always raises the
    /// event.
    /// </summary>
    private int _intLastSelLen = -1;

    public virtual object CellValue {
      get {
        if (this.Text.Length > 0) { return this.Text; }
        else { return null; }
      }
      // Strings pass through RepairFormat. Any other value, null included, clears the text.
      set {
        if (value is string) {
          this.Text = ((string)value).RepairFormat();
        }
        else {
          this.Text = string.Empty;
        }
      }
    }

    public virtual string CellValueFormated {
      // Reads CellValue, so empty text comes back as an empty string and not null. The setter
      // passes the text on, so null and "" both clear the box.
      get { return (string)this.CellValue ?? string.Empty; }
      set { this.CellValue = value; }
    }

    /// <summary>
    /// Returns 0 when both line counts are at most 1. For example, with FontHeight 13, 3 lines,
    /// Multiline on, scroll bar height 17 and border height 2, the result is 39 + 17 + 4 = 60. If
    /// intRowLines asks for lines while Multiline is off, no scroll bar height is added.
    /// </summary>
    public virtual int GetMinimumHeight (Graphics graphics, Rectangle rectCell, int intRowLines) {
      int intHeight = 0;
      int intMinLines = Math.Max(_intMinHeightLines, intRowLines);
      if (intMinLines > 1) { // Multi-Line
        intHeight = this.FontHeight * intMinLines;
        if (this.Multiline) { intHeight += SystemInformation.HorizontalScrollBarHeight; }
        intHeight += SystemInformation.Border3DSize.Height * 2;
      }
      return intHeight;
    }

    public virtual int GetMinimumWidth (Graphics graphics, Rectangle rectCell) {
      // For example, a cell 100 wide with a border width of 2 gives 106, and 123 once a 17-wide
      // vertical scroll bar is added for multi-line.
      int intWidth = rectCell.Width + SystemInformation.Border3DSize.Width * 3; // 3x Always seems to work
      if (_intMinHeightLines > 1 || this.Multiline) { // Multi-Line
        intWidth += SystemInformation.VerticalScrollBarWidth;
      }
      return intWidth;
    }

    public virtual void Initialise (Control editorGridView, Font fontDisplay, Column colSource) {
      if (colSource == null) {
        this.WordWrap = true;
        this.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      }
      else {
        // This sets WordWrap after SetMultiline has set it. Setting MinimumHeightLines later runs
        // SetMultiline again and overwrites it.
        this.WordWrap = colSource.AllowWrap ?? true;
        this.TextAlign = TranslateAlignment(colSource.Alignment ?? Column.HAlignment.Left);
      }
      this.Font = fontDisplay;
      this.ForeColor = editorGridView.ForeColor;
    }

    public void PrepareForEdit (bool selectAll) {
      if (selectAll) { this.SelectAll(); }
      else { this.SelectionStart = this.Text.Length; }
    }

    public bool WantsInputKey (Keys keyData, bool dataGridViewWantsInputKey) {
      switch (keyData & Keys.KeyCode) {
        // These key codes indicate what keys to notify DataGridView about (overrideable).
        case Keys.Prior:  // PageUp
        case Keys.Next:  // PageDown
        case Keys.End:
        case Keys.Home:
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
        case Keys.Delete:
          return true;
        case Keys.Tab:
          // Shift+Tab stays with the editor only in multi-line mode, and Shift+Return only when
          // returns are also accepted. Without Shift, these keys follow the grid's wish like the
          // default case.
          if ((keyData & Keys.Shift) != 0) { return this.Multiline; }
          return !dataGridViewWantsInputKey;
        case Keys.Return:
          if ((keyData & Keys.Shift) != 0) { return this.Multiline && this.AcceptsReturn; }
          return !dataGridViewWantsInputKey;
        default:
          return !dataGridViewWantsInputKey;
      }
    }

    protected override void OnMouseClick (MouseEventArgs e) {
      base.OnMouseClick(e);
      CheckSelectionLength();
    }

    protected override void OnMouseMove (MouseEventArgs e) {
      base.OnMouseMove(e);
      CheckSelectionLength();
    }

    protected override void OnKeyDown (KeyEventArgs e) {
      // Ctrl+A is handled here so it selects all text before the base handler runs.
      if (e.KeyData == (Keys.A | Keys.Control)) { this.SelectAll(); }
      base.OnKeyDown(e);
      CheckSelectionLength();
    }

    protected override void OnKeyUp (KeyEventArgs e) {
      base.OnKeyUp(e);
      CheckSelectionLength();
    }

    private void CheckSelectionLength () {
      if (_intLastSelLen != this.SelectedText.Length) {
        _intLastSelLen = this.SelectedText.Length;
        if (SelectionLengthChanged != null) { this.SelectionLengthChanged(this, EventArgs.Empty); }
      }
    }

    public virtual void SetMultiline (bool bValue) {
      // Multiline is set first, and the branch then sets the scroll bars, Return/Tab acceptance,
      // wrapping and AutoSize to match. AutoSize is off in multi-line mode so the height can be
      // set to more than one line.
      this.Multiline = bValue;
      if (this.Multiline) {
        this.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.Multiline = true;
        this.AcceptsReturn = true;
        this.AcceptsTab = true;
        this.WordWrap = true;
        this.AutoSize = false;
      }
      else {
        this.ScrollBars = System.Windows.Forms.ScrollBars.None;
        this.Multiline = false;
        this.AcceptsReturn = false;
        this.AcceptsTab = false;
        this.WordWrap = false;
        this.AutoSize = true;
      }
    }

    protected override bool IsInputKey (Keys keyData) {
      // Only Shift is cleared, so Shift+arrow counts as input and Ctrl+arrow goes to the base
      // check. Tab is taken in-cell only outside form mode.
      switch (keyData & ~Keys.Shift) {
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
          return true;
        // Must still handle Tab, stops the tab prompt being modified in-cell
        // for row selection cells
        case Keys.Tab:
          return !_bFormMode;
        default:
          return base.IsInputKey(keyData);
      }
    }

    protected override void OnTextChanged (EventArgs e) {
      base.OnTextChanged(e);
      if (this.ValueChanged != null) { ValueChanged(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Any HAlignment value not listed falls back to Left.
    /// </summary>
    private static HorizontalAlignment TranslateAlignment (Column.HAlignment align) {
      switch (align) {
        case Column.HAlignment.Left:
          return System.Windows.Forms.HorizontalAlignment.Left;
        case Column.HAlignment.Centre:
          return System.Windows.Forms.HorizontalAlignment.Center;
        case Column.HAlignment.Right:
          return System.Windows.Forms.HorizontalAlignment.Right;
        default:
          return System.Windows.Forms.HorizontalAlignment.Left;
      }
    }

    #region Custom CellEditor interface

    int ICellEditor.Height {
      get { return this.Height; }
      set { this.Height = value; }
    }

    int ICellEditor.Width {
      get { return this.Width; }
      set { this.Width = value; }
    }

    bool ICellEditor.Enabled {
      get { return this.Enabled; }
      set { this.Enabled = value; }
    }

    #endregion Custom CellEditor interface
  }
}
