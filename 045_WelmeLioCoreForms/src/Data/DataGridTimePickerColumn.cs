/*
 * Shows a date column in a Windows Forms DataGrid. Each DateTime is painted with a format string
 * and edited with one DateTimePicker laid over the active cell. Edit loads the cell into the
 * picker and then subscribes to ValueChanged. Any change sets the editing flag, and Commit writes
 * the picker's value back only when that flag is set. Commit, Abort and ConcedeFocus all clear the
 * flag and unsubscribe. The Alignment setter keeps the painting StringFormat in step with the
 * column alignment.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

namespace WelmeLio.Core.Forms.Data
{
    public class DataGridTimePickerColumn : DataGridColumnStyle
    {
        #region Member variables
        /// <summary>
        /// A single picker serves every row. The DateTimePicker property exposes it so callers can
        /// configure it.
        /// </summary>
        private System.Windows.Forms.DateTimePicker 
            dtpEditor;
        /// <summary>
        /// Set by ValueChanged once Edit has subscribed. Commit writes to the row only when it is
        /// set.
        /// </summary>
        private bool bIsEditing;
        private System.Drawing.StringFormat sfFormat;
        /// <summary>
        /// Format string passed to DateTime.ToString when painting; "d" is the short date pattern.
        /// </summary>
        private string strDateFormat;
        #endregion

        #region Constructors
        public DataGridTimePickerColumn()
        {
            dtpEditor = new System.Windows.Forms.DateTimePicker();
            this.dtpEditor.Visible = false;
            sfFormat = new StringFormat(StringFormat.GenericDefault);
            // Text starts right-aligned. Only setting Alignment runs UpdateAlignment and changes
            // this.
            sfFormat.Alignment = System.Drawing.StringAlignment.Far;
            strDateFormat = "d";
        }
        #endregion

        #region Properties
        public DateTimePicker DateTimePicker
        { get { return dtpEditor; } }

        public string Format
        {
            get { return strDateFormat; }
            set { strDateFormat = value; }
        }

        public override HorizontalAlignment Alignment
        {
            get { return base.Alignment; }
            set 
            { 
                base.Alignment = value;
                this.UpdateAlignment();
            }
        }
        #endregion

        #region Methods
        protected override void ConcedeFocus()
        {
            bIsEditing = false;
            // Unsubscribing with a new delegate still removes the handler, because delegates
            // compare equal by target and method.
            dtpEditor.ValueChanged 
                -= new EventHandler(this.TimePickerValueChanged);
            dtpEditor.Visible = false;
            base.ConcedeFocus();
        }

        protected override void Abort(int rowNum)
        {
            // Drops the pending change and repaints the column. The picker itself is left as it
            // is.
            this.bIsEditing = false;
            dtpEditor.ValueChanged 
                -= new EventHandler(this.TimePickerValueChanged);
            this.Invalidate();
        }

        protected override bool Commit(CurrencyManager dataSource, 
            int rowNum)
        {
            // The picker is collapsed and unsubscribed before the flag test, so this happens even
            // when nothing changed; in that case true is returned without writing. If writing
            // fails, Abort is called and false is returned.
            dtpEditor.Bounds = Rectangle.Empty;
            dtpEditor.ValueChanged 
                -= new EventHandler(this.TimePickerValueChanged);
            if( this.bIsEditing == false)
                return true;

            this.bIsEditing = false;
            try
            {
                DateTime time;

                time = dtpEditor.Value;
                SetColumnValueAtRow(dataSource, rowNum, time);
                this.Invalidate();
            }
            catch(Exception)
            {
                Abort(rowNum);
                return false;
            }
            return true;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,
                bool readOnly, string instantText, bool cellIsVisible)
        {
            object tmp;
            DateTime time;

            tmp = this.GetColumnValueAtRow(source, rowNum);
            // DBNull or any other non-DateTime value starts the picker at the current time.
            if (tmp is DateTime)
                time = (DateTime)tmp;
            else
                time = DateTime.Now;
            if (cellIsVisible == true)
            {
                dtpEditor.Bounds = new Rectangle(bounds.X, bounds.Y,
                    bounds.Width, bounds.Height);
                // Value is set before ValueChanged is subscribed, so loading the cell does not
                // mark it as edited.
                dtpEditor.Value = time;
                dtpEditor.Visible = true;
                // The picker is disabled when the column, its table style or the grid is
                // read-only.
                dtpEditor.Enabled = !this.ReadOnly 
                    && !DataGridTableStyle.ReadOnly 
                    && !this.DataGridTableStyle.DataGrid.ReadOnly;
                dtpEditor.ValueChanged 
                    += new EventHandler(this.TimePickerValueChanged);
            }
            else
            {
                dtpEditor.Value = time;
                dtpEditor.Visible = false;
            }
            if( dtpEditor.Visible == true )
                DataGridTableStyle.DataGrid.Invalidate(bounds);
        }

        /// <summary>
        /// Uses a fixed width of 100, with the height taken from the picker so rows fit it.
        /// </summary>
        protected override Size GetPreferredSize(Graphics g, 
            object value)
        { return new Size(100, dtpEditor.PreferredHeight); }

        protected override int GetMinimumHeight()
        { return dtpEditor.PreferredHeight; }

        protected override int GetPreferredHeight(Graphics g, 
            object value)
        { return dtpEditor.PreferredHeight; }

        protected override void Paint(Graphics g, Rectangle bounds, 
            CurrencyManager source, int rowNum)
        { Paint(g, bounds, source, rowNum, false); }

        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum, bool alignToRight)
        {
            // This overload paints with fixed red and blue brushes rather than the grid's colours.
            Paint(g, bounds, source, rowNum, Brushes.Red, Brushes.Blue, alignToRight);
        }

        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum, Brush backBrush,
            Brush foreBrush, bool alignToRight)
        {
            object val;
            Rectangle r1 = bounds;

            val = GetColumnValueAtRow(source, rowNum);
            g.FillRectangle(backBrush, r1);
            // Text is drawn 2 pixels below the cell top. For example, a cell at Y 40 with height
            // 20 draws in Y 42 with height 18.
            r1.Offset(0, 2);
            r1.Height -= 2;
            if (val is DateTime)
            {
                DateTime dt = (DateTime)val;
                g.DrawString(dt.ToString(strDateFormat),
                    DataGridTableStyle.DataGrid.Font,
                    foreBrush, r1, sfFormat);
            }
            else
                g.DrawString(NullText,
                    this.DataGridTableStyle.DataGrid.Font,
                    foreBrush, r1, sfFormat);
        }

        /// <summary>
        /// Moves the picker into the new grid's Controls so it can sit over that grid's cells. A
        /// null grid just detaches it.
        /// </summary>
        protected override void SetDataGridInColumn(DataGrid value)
        {
            base.SetDataGridInColumn(value);
            if (dtpEditor.Parent != null)
                dtpEditor.Parent.Controls.Remove(dtpEditor);
            if (value != null)
                value.Controls.Add(dtpEditor);
        }

        /// <summary>
        /// Every change, not only the first, sets the flag and tells the grid that editing has
        /// started.
        /// </summary>
        private void TimePickerValueChanged(object sender, EventArgs e)
        {
            this.bIsEditing = true;
            base.ColumnStartedEditing(dtpEditor);
        }

        /// <summary>
        /// Maps Left, Center and Right to Near, Center and Far for the painted text.
        /// </summary>
        private void UpdateAlignment()
        {
            switch (base.Alignment)
            {
                case HorizontalAlignment.Left:
                    this.sfFormat.Alignment = System.Drawing.StringAlignment.Near;
                    break;
                case HorizontalAlignment.Center:
                    this.sfFormat.Alignment = System.Drawing.StringAlignment.Center;
                    break;
                case HorizontalAlignment.Right:
                    this.sfFormat.Alignment = System.Drawing.StringAlignment.Far;
                    break;
            }
        }

        #endregion
    } // DataGridTimePickerColumn
} // WelmeLio.Core.Forms.Data
