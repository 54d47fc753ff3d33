namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    using System.Windows.Forms;
    using WelmeLio.Core.Forms.Collections;

    /// <summary>
    /// Represents a collection of SeparatorFormatViews.
    /// </summary>
    public class SeparatorFormatViewCollection : SortedBindingList<SeparatorFormatView>
    {
        /// <summary>
        /// The editor collection.
        /// </summary>
        private SeparatorFormatCollection _editorCommands;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormatViewCollection"/> class.
        /// </summary>
        public SeparatorFormatViewCollection()
        {
        }

        /// <summary>
        /// Gets or sets the format collection.
        /// </summary>
        public SeparatorFormatCollection SeparatorFormats
        {
            get
            {
                return _editorCommands;
            }

            set
            {
                // The handler is moved from the old collection to the new one so events from a
                // replaced collection no longer reach this view list.
                if (!Equals(_editorCommands, value))
                {
                    if (_editorCommands != null)
                    {
                        _editorCommands.SeparatorFormatChange -= SeparatorFormats_SeparatorFormatChanged;
                    }

                    _editorCommands = value;
                    // Setting the value to null unhooks the old collection but leaves the existing
                    // views in the list.
                    if (_editorCommands != null)
                    {
                        _editorCommands.SeparatorFormatChange += SeparatorFormats_SeparatorFormatChanged;
                        Reload();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the item should be inserted.</param>
        /// <param name="item">The view to insert.</param>
        protected override void InsertItem(int index, SeparatorFormatView item)
        {
            item._Owner = this;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            this[index]._Owner = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Every view is detached before the base class empties the list.
            for (int intIndex = 0; intIndex < Count; intIndex++)
            {
                this[intIndex]._Owner = null;
            }

            base.ClearItems();
        }

        /// <summary>
        /// Handles the event when a SeparatorFormat changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SeparatorFormatChangeEventArgs"/> instance containing the event data.</param>
        private void SeparatorFormats_SeparatorFormatChanged(object sender, SeparatorFormatChangeEventArgs e)
        {
            switch (e.Change)
            {
                case SeparatorFormatChangeType.Added:
                    // Added is raised after the format is in the list, so the index reads the new
                    // item and the view is inserted at the same position.
                    SeparatorFormat cmdAdd = _editorCommands[e.Index];
                    Insert(e.Index, new SeparatorFormatView(cmdAdd));
                    break;
                case SeparatorFormatChangeType.Changed:
                    ItemChanged(e.Index);
                    break;
                case SeparatorFormatChangeType.Removing:
                    // The view is removed on Removing, while both lists still agree on the index;
                    // Removed then needs no action.
                    RemoveAt(e.Index);
                    break;
                case SeparatorFormatChangeType.Removed:
                    break;
                case SeparatorFormatChangeType.Reset:
                    Reload();
                    break;
            }
        }

        /// <summary>
        /// Reloads this instance.
        /// </summary>
        private void Reload()
        {
            Clear();
            foreach (SeparatorFormat cmdNext in _editorCommands)
            {
                Add(new SeparatorFormatView(cmdNext));
            }
        }
    }
}
