/*
 * Shows a lookup column in a Windows Forms DataGrid. Each cell stores a key, and the column paints
 * the text matched to that key and edits it with a drop-down-only ComboBox laid over the cell. The
 * list comes from whichever source is bound first: an internal ArrayList of _ListEntry pairs
 * managed by AddItem, RemoveItem and ResetItems, or an outside list passed to SetDataSource.
 * Lookups scan that list through cached property descriptors. Commit writes the selected key back
 * to the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Data
{
    public class DataGridSelectColumn : DataGridColumnStyle
    {
        #region nested types

        /// <summary>
        /// Key/name pair for the internal list. Key is the value written to the row and Name is the
        /// text shown; _BindInternal sets these as the combo's member names.
        /// </summary>
        public class _ListEntry
        {
            #region Member variables
            private object objKey;
            private string strName;
            #endregion

            #region Constructors
            public _ListEntry(object objKey, string strName)
            {
                this.objKey = objKey;
                this.strName = strName;
            }
            #endregion

            #region Properties
            public object Key
            { get { return this.objKey; } }

            public string Name
            { get  { return this.strName; } }
            #endregion
        } // _ListEntry
        #endregion

        #region Member variables
        /// <summary>
        /// A single editor serves every row. It stays hidden except between Edit and Commit or
        /// Abort.
        /// </summary>
        private ComboBox cmbbxData;
        /// <summary>
        /// True only when the internal list was bound. ResetItems, AddItem and RemoveItem return
        /// false otherwise.
        /// </summary>
        private bool bInternalSource;
        /// <summary>
        /// Descriptors for the value and display members. They are found on the first list item and
        /// are kept once both have been found.
        /// </summary>
        private PropertyDescriptor pdValue;
        private PropertyDescriptor pdDisplay;
        #endregion

        #region Constructors
        public DataGridSelectColumn()
        {
            cmbbxData = new ComboBox();
            cmbbxData.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbbxData.Visible = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Binds the internal list if nothing is bound yet, then empties it. Returns false when an
        /// outside source is bound.
        /// </summary>
        public bool ResetItems()
        {
            bool bRet = false;

            if (this._BindInternal() == true)
            {
                IList list;

                list = (IList)cmbbxData.DataSource;
                list.Clear();
                bRet = true;
            }
            return bRet;
        }

        public bool AddItem(object objKey, string strName)
        {
            bool bRet = false;

            if (_BindInternal() == true)
            {
                IList list;

                list = (IList)cmbbxData.DataSource;   
                // ArrayList.Add returns the new index. Refresh makes the combo pick up the new
                // item, because ArrayList raises no change notifications.
                bRet = list.Add(new _ListEntry(objKey, strName)) == -1 ? false : true;
                if (cmbbxData.BindingContext != null)
                    ((CurrencyManager)cmbbxData.BindingContext[list]).Refresh();
            }
            return bRet;
        }

        /// <summary>
        /// NullText is returned for a key that is not in the list, and also while the list is empty
        /// or its members cannot be resolved.
        /// </summary>
        public string GetItem(object objKey)
        {
            string strRet = this._ValueToDisplay(objKey);

            if (strRet == null)
                return this.NullText;                
            return strRet;
        }

        public bool RemoveItem(object objKey)
        {
            bool bRet = false;

            if (_BindInternal() == true)
            {
                IList list;
                int i = 0;

                list = (IList)cmbbxData.DataSource;
                // The index advances only when nothing was removed, so the entry that shifts into
                // place is checked too. Every entry with a matching key is removed.
                while (i < list.Count)
                {
                    if (((_ListEntry)list[i]).Key.Equals(objKey) == true)
                    {
                        list.RemoveAt(i);
                        bRet = true;
                    }
                    else
                        i++;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Succeeds only if nothing is bound yet and the source is an IList or IListSource. Once
        /// AddItem or ResetItems has bound the internal list, this returns false.
        /// </summary>
        public bool SetDataSource(object objDataSource,
            string strDisplayMember, string strValueMember)
        { return _BindExternal(objDataSource, strDisplayMember, strValueMember); }

        /// <summary>
        /// Parents the combo to the grid first, so that an unset font is taken from the grid.
        /// </summary>
        protected override int GetMinimumHeight()
        {
            this._Ensure_List();
            return cmbbxData.Font.Height;
        }

        protected override int GetPreferredHeight(Graphics g, object value)
        {
            this._Ensure_List();
            return cmbbxData.Height;
        }

        protected override Size GetPreferredSize(Graphics g, object value)
        {
            _Ensure_List();
            return cmbbxData.Size;
        }

        protected override void Edit(CurrencyManager source, int rowNum,
            Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            _Ensure_List();
            // The selection is cleared first: the _SelectedValue setter ignores a null key, and
            // the combo would keep the previous row's selection, which Commit then writes.
            cmbbxData.SelectedIndex = -1;
            _SelectedValue = this.GetColumnValueAtRow(source, rowNum);
            cmbbxData.Location = new Point(bounds.X, bounds.Y);
            cmbbxData.Size = new Size(bounds.Width, bounds.Height);
            // Enabled follows the readOnly argument the grid passes, not the column's own ReadOnly
            // property.
            cmbbxData.Enabled = readOnly ? false : true;
            cmbbxData.Show();
        }

        protected override void Abort(int rowNum)
        {   this.cmbbxData.Hide(); }

        /// <summary>
        /// Writes only while the combo is shown, that is, after Edit and before Abort or an earlier
        /// Commit hid it. Always reports success.
        /// </summary>
        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            if (cmbbxData.Visible == true)
            {
                SetColumnValueAtRow(dataSource, rowNum, _SelectedValue);
                cmbbxData.Hide();
            }
            return true;
        }

        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum, Brush backBrush,
            Brush foreBrush, bool alignToRight)
        {
            string disp;

            this._Ensure_List();
            // The key is turned into text through GetItem, so an unmatched key paints as NullText.
            disp = GetItem(GetColumnValueAtRow(source, rowNum));
            g.FillRectangle(backBrush, bounds);
            g.DrawString(disp, this.DataGridTableStyle.DataGrid.Font,
                foreBrush, bounds, StringFormat.GenericDefault);
        }

        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum, bool alignToRight)
        {
            // Both shorter overloads fill with the grid's own back and fore colours.
            this.Paint(g, bounds, source, rowNum,
                new SolidBrush(this.DataGridTableStyle.DataGrid.BackColor),
                new SolidBrush(this.DataGridTableStyle.DataGrid.ForeColor),
                alignToRight);
        }

        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum)
        {
            this.Paint(g, bounds, source, rowNum, 
                new SolidBrush(this.DataGridTableStyle.DataGrid.BackColor),
                new SolidBrush(this.DataGridTableStyle.DataGrid.ForeColor),
                false );
        }

        /// <summary>
        /// Parents the combo to the grid once the column belongs to one. Until then the combo is
        /// not inside the grid, so it cannot appear over its cells.
        /// </summary>
        private void _Ensure_List()
        {
            if (cmbbxData.Parent == null
                && this.DataGridTableStyle.DataGrid != null)
                cmbbxData.Parent = this.DataGridTableStyle.DataGrid;
        }

        private object _SelectedValue
        {
            get
            {
                // No selection reads as DBNull.Value, so Commit stores a database null rather than
                // null.
                if (cmbbxData.SelectedValue == null)
                    return DBNull.Value;
                return cmbbxData.SelectedValue;
            }
            set
            {
                // Any exception the combo raises while selecting is swallowed, and the selection
                // cleared by Edit remains.
                try
                { cmbbxData.SelectedValue = value; }
                catch
                { }
            }
        }

        /// <summary>
        /// Scans the bound list in order, and the first item whose value member equals objKey
        /// supplies the text. Returns null when no item matches or the descriptors cannot be found.
        /// </summary>
        private string _ValueToDisplay(object objKey)
        {
            string strRet = null;

            if (_EnsureMeathods() == true)
            {
                IList list;

                list = _GetSource();
                foreach (object obj in list)
                {
                    object val;

                    val = pdValue.GetValue(obj);
                    if (val.Equals(objKey) == true)
                    {
                        strRet = pdDisplay.GetValue(obj).ToString();
                        break;
                    }
                }
            }
            return strRet;
        }

        private bool _BindInternal()
        {
            if (cmbbxData.DataSource == null)
            {
                System.Collections.ArrayList array;

                array = new System.Collections.ArrayList();
                // A placeholder entry sits in the list while DisplayMember and ValueMember are
                // set, so the combo can find Name and Key on an item. The entry is cleared right
                // after.
                array.Add(new DataGridSelectColumn._ListEntry(null, "Temp"));
                cmbbxData.DataSource = array;
                cmbbxData.DisplayMember = "Name";
                cmbbxData.ValueMember = "Key";
                array.Clear();
                bInternalSource = true;
            }
            return bInternalSource;
        }

        /// <summary>
        /// Binds only when nothing is bound yet. The member names are handed to the combo as given.
        /// </summary>
        private bool _BindExternal(object objDataSource,
            string strDisplayMember, string strValueMember)
        {
            bool bRet = false;

            if (cmbbxData.DataSource == null)
            {
                if (objDataSource is IList
                    || objDataSource is IListSource)
                {
                    cmbbxData.DataSource = objDataSource;
                    cmbbxData.DisplayMember = strDisplayMember;
                    cmbbxData.ValueMember = strValueMember;
                    bInternalSource = false;
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// The descriptors are looked up case-insensitively on the first item, so every item is
        /// treated as sharing that item's type. With an empty list the lookup is retried on the
        /// next call.
        /// </summary>
        private bool _EnsureMeathods()
        {
            if (pdValue == null || pdDisplay == null)
            {
                IList theSource;

                theSource = _GetSource();
                if (theSource != null && theSource.Count > 0)
                {
                    pdValue = TypeDescriptor.GetProperties(theSource[0]).Find(
                        cmbbxData.ValueMember, true);
                    pdDisplay = TypeDescriptor.GetProperties(theSource[0]).Find(
                        cmbbxData.DisplayMember, true);
                }
            }
            if (pdValue == null || pdDisplay == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// An IListSource, such as a DataTable, is asked for its list. Returns null when nothing is
        /// bound or the source is neither type.
        /// </summary>
        private IList _GetSource()
        {
            if (cmbbxData.DataSource != null)
            {
                if (cmbbxData.DataSource is IList)
                    return (IList)cmbbxData.DataSource;
                else if (cmbbxData.DataSource is IListSource)
                    return ((IListSource)cmbbxData.DataSource).GetList();
            }
            return null;
        }
        #endregion
    } // DataGridSelectColumn
} // WelmeLio.Core.Forms.Data
