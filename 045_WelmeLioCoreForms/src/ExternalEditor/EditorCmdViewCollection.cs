/*
 * Keeps a bindable list of EditorCmdView that mirrors an EditorCmdCollection. It listens to the
 * source's change event and replays each change at the same index, and a Reset rebuilds the whole
 * list. The insert, remove and clear overrides attach and detach each view's owner, so a view can
 * load icons from the shared IconCache only while it is in the list.
 */
using System;
using System.Linq;
using WelmeLio.Core.Forms.Collections;
using WelmeLio.Core.Forms.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.ExternalEditor
{
    public class EditorCmdViewCollection : SortedBindingList<EditorCmdView>
    {
        private readonly IconCache _fiIcons;

        private EditorCmdCollection _editorCommands;
        
        public EditorCmdViewCollection()
        {
            _fiIcons = new IconCache(false);
        }

        public EditorCmdCollection EditorCommands
        {
            get { return _editorCommands; }
            set
            {
                if(!ReferenceEquals(_editorCommands, value))
                {
                    // Unhooks the old source first, so its later changes cannot alter this list.
                    if(_editorCommands != null)
                        _editorCommands.EditorCmdChange -= EditorCmds_EditorCmdChanged;
                    _editorCommands = value;
                    if (_editorCommands != null)
                    {
                        _editorCommands.EditorCmdChange += EditorCmds_EditorCmdChanged;
                        Reload();
                    }
                }
            }
        }

        /// <summary>
        /// The source raises Added after it has inserted the item, so e.Index already points at the
        /// new command. Removing is acted on and Removed is ignored, so each removal is applied
        /// once. A source move from 3 to 0 raises Removing 3, Removed 3 and Added 0. This drops
        /// view 3 and puts a new view of the same command at 0, whose icon then loads again.
        /// </summary>
        void EditorCmds_EditorCmdChanged(object sender, EditorCmdChangeEventArgs e)
        {
            switch (e.Change)
            {
                case EditorCmdChangeType.Added:
                    EditorCmd cvTemp = _editorCommands[e.Index];
                    Insert(e.Index, new EditorCmdView(cvTemp));
                    break;
                case EditorCmdChangeType.Changed:
                    // For Changed, the index is the command's Ordinal, which matches its position
                    // in this list.
                    this[e.Index]._ResetIcon();
                    ItemChanged(e.Index);
                    break;
                case EditorCmdChangeType.Removing:
                    RemoveAt(e.Index);
                    break;
                case EditorCmdChangeType.Reset:
                    //clear and re-add
                    Reload();
                    break;
            }
        }

        protected override void InsertItem(int index, EditorCmdView item)
        {
            item._Owner = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index]._Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            for (int nIndex = 0; nIndex < Count; nIndex++)
            {
                this[nIndex]._Owner = null;
            }
            base.ClearItems();
        }

        internal IconCache.IIconReference _GetFileIcon(string strFileName)
        {
            return _fiIcons.OpenFileIcon(strFileName);
        }

        /// <summary>
        /// Clear goes through ClearItems, which releases every owner and icon. The views are then
        /// rebuilt in source order, so each view's index equals its command's Ordinal.
        /// </summary>
        private void Reload()
        {
            Clear();
            foreach(EditorCmd cvTemp in _editorCommands)
            {
                Add(new EditorCmdView(cvTemp));
            }
        }
    }
}
