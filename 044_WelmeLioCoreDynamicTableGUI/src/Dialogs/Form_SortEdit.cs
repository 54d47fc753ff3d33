/*
 * A fixed dialog that edits the RowSortEditable given through Sort, choosing columns from the
 * ColumnPresentation given through Columns. Each button handler changes the sort object directly
 * and then rebuilds the list from it with FillSort, passing the index to select next, so the list
 * always mirrors the object's current order and directions. Because edits land in the object as
 * they happen, they are already there whichever of OK or Cancel closes the dialog; those two
 * buttons only set DialogResult. Sort has to be assigned before any button is used, since every
 * handler reads it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Views;

namespace WelmeLio.Core.DynamicTable.GUI.Dialogs
{
    /// <summary>
    /// Edits a row sort in place: its columns in order of significance, each ascending or
    /// descending. Added columns go last; Up makes the selected column more significant.
    /// </summary>
    public class Form_SortEdit : Form
    {
        /// <summary>
        /// Holds the Column objects themselves; DisplayMember shows their Name, and Add_Click reads
        /// the selection back as a Column.
        /// </summary>
        private readonly ComboBox cbColumn = new ComboBox();
        private readonly ListBox lbSort = new ListBox();
        private ColumnPresentation _columns;
        private RowSortEditable _sort;

        public Form_SortEdit()
        {
            Text = "Sort Rows";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(370, 230);

            cbColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            cbColumn.DisplayMember = "Name";
            cbColumn.SetBounds(10, 10, 250, 21);
            lbSort.SetBounds(10, 40, 250, 180);
            Controls.Add(cbColumn);
            Controls.Add(lbSort);

            // The buttons stack down the right edge in 35-pixel steps; OK and Cancel get no click
            // handler because their DialogResult closes the modal dialog.
            AddButton("&Add", 10, Add_Click);
            AddButton("&Remove", 45, Remove_Click);
            AddButton("&Up", 80, Up_Click);
            AddButton("&Direction", 115, Direction_Click);
            AcceptButton = AddButton("OK", 160, null);
            ((Button)AcceptButton).DialogResult = DialogResult.OK;
            CancelButton = AddButton("Cancel", 195, null);
            ((Button)CancelButton).DialogResult = DialogResult.Cancel;
        }

        public ColumnPresentation Columns
        {
            get { return _columns; }
            // Refills the picker from the new columns and preselects the first, so Add works at
            // once; an empty presentation leaves nothing selected and Add then does nothing.
            set
            {
                _columns = value;
                cbColumn.Items.Clear();
                foreach (Column colSort in _columns)
                    cbColumn.Items.Add(colSort);
                if (cbColumn.Items.Count > 0)
                    cbColumn.SelectedIndex = 0;
            }
        }

        public RowSortEditable Sort
        {
            get { return _sort; }
            set
            {
                _sort = value;
                // Rebuilds the list from the new sort and selects its most significant entry, when
                // there is one.
                FillSort(0);
            }
        }

        /// <summary>
        /// Returns the button so the constructor can assign it to AcceptButton or CancelButton.
        /// </summary>
        private Button AddButton(string strText, int intTop, EventHandler ehClick)
        {
            Button btnNew = new Button { Text = strText };
            btnNew.SetBounds(275, intTop, 85, 25);
            if (ehClick != null)
                btnNew.Click += ehClick;
            Controls.Add(btnNew);
            return btnNew;
        }

        private void FillSort(int intSelect)
        {
            lbSort.Items.Clear();
            for (int intIndex = 0; intIndex < _sort.Count; intIndex++)
            {
                RowSortEditable.Property propSort = _sort[intIndex];
                lbSort.Items.Add(propSort.Column.Name + (propSort.Direction == RowSort.Direction.Ascending ? "  (ascending)" : "  (descending)"));
            }
            // Out-of-range requests, such as -1 after the last entry is removed, leave the list
            // without a selection, so the index-based handlers do nothing.
            if (intSelect >= 0 && intSelect < lbSort.Items.Count)
                lbSort.SelectedIndex = intSelect;
        }

        private void Add_Click(object sender, EventArgs e)
        {
            Column colAdd = cbColumn.SelectedItem as Column;
            if (colAdd != null)
            {
                // A column already in the sort is moved to the end; the sort's size limit may drop it.
                _sort.Remove(colAdd);
                // New entries start ascending and go last, the least significant place: a sort on
                // Name then Date becomes Name, Date, Region after adding Region.
                _sort.Insert(_sort.Count, colAdd, RowSort.Direction.Ascending);
                FillSort(_sort.Count - 1);
            }
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            int intIndex = lbSort.SelectedIndex;
            if (intIndex >= 0)
            {
                _sort.Remove(_sort[intIndex].Column);
                // Keeps the selection at the same place, or on the new last entry when the removed
                // one was last: removing index 2 of 3 selects index 1.
                FillSort(Math.Min(intIndex, _sort.Count - 1));
            }
        }

        private void Up_Click(object sender, EventArgs e)
        {
            int intIndex = lbSort.SelectedIndex;
            // The top entry cannot move higher, so index 0 and no selection both do nothing.
            if (intIndex > 0)
            {
                RowSortEditable.Property propMove = _sort[intIndex];
                // The property is inserted one place up with its direction kept, without a Remove
                // first as in Add_Click; the result rests on how Insert treats a column already in
                // the sort.
                _sort.Insert(intIndex - 1, propMove.Column, propMove.Direction);
                FillSort(intIndex - 1);
            }
        }

        private void Direction_Click(object sender, EventArgs e)
        {
            int intIndex = lbSort.SelectedIndex;
            if (intIndex >= 0)
            {
                RowSortEditable.Property propFlip = _sort[intIndex];
                // Set keys on the column, so only that entry's direction flips and its place
                // stays.
                _sort.Set(propFlip.Column, propFlip.Direction == RowSort.Direction.Ascending ? RowSort.Direction.Descending : RowSort.Direction.Ascending);
                FillSort(intIndex);
            }
        }
    }
}
