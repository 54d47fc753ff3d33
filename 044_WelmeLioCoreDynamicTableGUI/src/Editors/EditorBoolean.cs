/*
 * A three-state boolean cell editor built on a drop-down list, where item 0 means no value, item 1
 * true and item 2 false. Initialise fills the items from the column's format string and copies the
 * font and colours, so it has to run before CellValue or CellValueFormated are set, because both
 * only choose an index among those items. Changes to the selection raise ValueChanged, and the two
 * key methods split keys between this editor and the grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.DynamicTable.GUI.Editors {
  public class EditorBoolean : ComboBox, ICellEditor {
    public EditorBoolean () {
      this.DropDownStyle = ComboBoxStyle.DropDownList;
    }

    public event EventHandler ValueChanged;

    private bool _bFormMode;
    public bool FormMode {
      get { return _bFormMode; }
      set { _bFormMode = value; }
    }

    /// <summary>
    /// The value comes only from the selected index: 1 gives true, 2 gives false, and 0 or no
    /// selection (-1) gives null.
    /// </summary>
    public object CellValue {
      get {
        switch (this.SelectedIndex) {
          case 1:
            return true;
          case 2:
            return false;
          default:
            return null;
        }
      }
      set {
        // Any value that is not a bool, null included, selects the "-" entry.
        if (value is bool) {
          this.SelectedIndex = ((bool)value) ? 1 : 2;
        }
        else {
          this.SelectedIndex = 0;
        }
      }
    }

    /// <summary>
    /// Gives "True" or "False" from bool.ToString. The setter reads text with bool.TryParse, which
    /// ignores case, so the text it returns can be set back; text it cannot parse selects "-".
    /// </summary>
    public string CellValueFormated {
      get {
        switch (this.SelectedIndex) {
          case 1:
            return true.ToString();
          case 2:
            return false.ToString();
          default:
            return string.Empty;
        }
      }
      set {
        bool b;
        if (bool.TryParse(value, out b)) {
          this.SelectedIndex = b ? 1 : 2;
        }
        else {
          this.SelectedIndex = 0;
        }
      }
    }

    public int GetMinimumHeight (Graphics graphics, Rectangle rectCell, int intRowLines) {
      return SystemInformation.CaptionButtonSize.Height;
    }

    public int GetMinimumWidth (Graphics graphics, Rectangle rectCell) {
      SizeF size = SizeF.Empty;
      // The width comes from the text "Yes" in the editor font, plus two 3D border widths and a
      // vertical scroll bar width.
      size = graphics.MeasureString("Yes", this.Font);
      return (int)size.Width + SystemInformation.Border3DSize.Width * 2 + SystemInformation.VerticalScrollBarWidth;
    }

    public void Initialise (Control controlOwner, Font fontDisplay, Column colSource) {
      this.SetFormat(colSource.Format);
      this.Font = fontDisplay;
      this.ForeColor = controlOwner.ForeColor;
      this.BackColor = controlOwner.BackColor;
    }

    public void PrepareForEdit (bool selectAll) { }

    /// <summary>
    /// Item 0 is always "-". With "On;Off" the items are "-", "On", "Off". With three or more
    /// parts, as in "X;On;Off", part 0 is skipped and parts 1 and 2 are used. A format with no ';'
    /// gives "Yes" and "No".
    /// </summary>
    private void SetFormat (string strFormat) {
      string[] aFormats = strFormat.Split(';');
      this.Items.Clear();
      this.Items.Add("-");
      if (aFormats.Length > 1) {
        int pos = aFormats.Length > 2 ? 1 : 0;
        int neg = aFormats.Length > 2 ? 2 : 1;
        this.Items.Add(aFormats[pos]);
        this.Items.Add(aFormats[neg]);
      }
      else {
        this.Items.Add("Yes");
        this.Items.Add("No");
      }
    }

    public bool WantsInputKey (Keys keyData, bool dataGridViewWantsInputKey) {
      // Masking with KeyCode drops the modifier keys, so Shift+Home matches Home. Keys in the list
      // stay with the editor, and any other key stays with it only when the grid does not want it.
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
          return true;
        default:
          return !dataGridViewWantsInputKey;
      }
    }

    protected override bool IsInputKey (Keys keyData) {
      // Only the Shift bit is cleared, so Shift+Left counts as an input key but Ctrl+Left goes to
      // the base check.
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

    protected override void OnSelectedValueChanged (EventArgs e) {
      base.OnSelectedValueChanged(e);
      // Raised after the base handler, so listeners see the new SelectedIndex through CellValue.
      if (this.ValueChanged != null) { ValueChanged(this, EventArgs.Empty); }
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
