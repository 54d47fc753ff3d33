namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a collection of SeparatorFormats.
    /// </summary>
    public class SeparatorFormatCollection : IEnumerable<SeparatorFormat>
    {
        /// <summary>
        /// The backing store.
        /// </summary>
        private readonly List<SeparatorFormat> _lstSeparatorFormats = new List<SeparatorFormat>();

        /// <summary>
        /// The change count.
        /// </summary>
        private int _intChangeCount;

        /// <summary>
        /// The change event.
        /// </summary>
        private SeparatorFormatChangeEventHandler _evtSeparatorFormatChange;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormatCollection"/> class.
        /// </summary>
        public SeparatorFormatCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormatCollection"/> class.
        /// </summary>
        /// <param name="ccCopy">The collection to copy.</param>
        internal SeparatorFormatCollection(SeparatorFormatCollection ccCopy)
        {
            // Each format is copied and reparented, but the ordinals are taken from the source and
            // are not recalculated here.
            foreach (SeparatorFormat v in ccCopy)
            {
                SeparatorFormat cvNew = new SeparatorFormat(v);
                cvNew.Parent = this;
                _lstSeparatorFormats.Add(cvNew);
            }
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count
        {
            get
            {
                return _lstSeparatorFormats.Count;
            }
        }

        /// <summary>
        /// Gets the <see cref="SeparatorFormat"/> at the specified index.
        /// </summary>
        /// <value>The format.</value>
        public SeparatorFormat this[int index]
        {
            get
            {
                return _lstSeparatorFormats[index];
            }
        }

        /// <summary>
        /// Gets the <see cref="SeparatorFormat"/> with the specified name.
        /// </summary>
        /// <value>The format.</value>
        public SeparatorFormat this[string strName]
        {
            get
            {
                // The lookup ignores case, and when two formats share a name the first one wins.
                int intFind = _FindByName(strName);
                return intFind == -1 ? null : _lstSeparatorFormats[intFind];
            }
        }

        /// <summary>
        /// Gets or sets the change count.
        /// </summary>
        /// <remarks>
        /// This is used internally to determine when a change has been made.
        /// </remarks>
        public int ChangeCount
        {
            get
            {
                return _intChangeCount;
            }

            // The setter is public so a caller can reset the count, for example to zero after
            // saving, and later compare against it.
            set
            {
                _intChangeCount = value;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        ///   A <see cref="T:System.Collections.IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return _lstSeparatorFormats.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
        /// </returns>
        IEnumerator<SeparatorFormat> IEnumerable<SeparatorFormat>.GetEnumerator()
        {
            return _lstSeparatorFormats.GetEnumerator();
        }

        /// <summary>
        /// Adds a SeparatorFormat.
        /// </summary>
        /// <param name="column">The SeparatorFormat.</param>
        /// <returns><c>True</c> if the SeparatorFormat was added. <c>False</c> if the SeparatorFormat already exists in the collection.</returns>
        internal bool Add(SeparatorFormat column)
        {
            // Duplicates are found by reference; a different instance that has the same name is
            // still added.
            if (!_lstSeparatorFormats.Contains(column))
            {
                _Add(column);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a format with the specified name.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <returns>The <see cref="SeparatorFormat"/>.</returns>
        public SeparatorFormat Add(string strName)
        {
            // Names are not made unique here, so ResetDefaults can add two formats with the same
            // name.
            SeparatorFormat cmdAdd = new SeparatorFormat(strName);
            _Add(cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Adds a copy of a format with the specified name.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <param name="colCopy">The format to copy.</param>
        /// <returns>The <see cref="SeparatorFormat"/>.</returns>
        public SeparatorFormat Add(string strName, SeparatorFormat colCopy)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(strName, colCopy);
            _Add(cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Adds a collection of SeparatorFormat.
        /// </summary>
        /// <param name="ccSource">The source.</param>
        public void Add(SeparatorFormatCollection ccSource)
        {
            // The ordinals are updated only from the first appended index, and one Reset event is
            // raised in place of one Added event per item.
            int intStart = _lstSeparatorFormats.Count;
            foreach (SeparatorFormat cvNew in ccSource)
            {
                SeparatorFormat cmdNew = new SeparatorFormat(cvNew);
                cmdNew.Parent = this;
                _lstSeparatorFormats.Add(cmdNew);
            }

            _UpdateOrdinals(intStart);
            OnSeparatorFormatChange(SeparatorFormatChangeType.Reset, -1);
        }

        /// <summary>
        /// Adds a new SeparatorFormat using the next available name.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <returns>The SeparatorFormat.</returns>
        public SeparatorFormat AddNextName(string strName)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(_FindNextName(strName, true));
            _Add(cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Adds a new SeparatorFormat using the next available name.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <param name="colCopy">The format to copy.</param>
        /// <returns>The SeparatorFormat.</returns>
        public SeparatorFormat AddNextName(string strName, SeparatorFormat colCopy)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(_FindNextName(strName, true), colCopy);
            _Add(cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Inserts a format with the specified name.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="strName">The name.</param>
        /// <returns>The <see cref="SeparatorFormat"/>.</returns>
        public SeparatorFormat Insert(int index, string strName)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(strName);
            _Insert(index, cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        ///  Inserts a copy of a format with the specified name.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="strName">The name.</param>
        /// <param name="colCopy">The format to copy.</param>
        /// <returns>The <see cref="SeparatorFormat"/>.</returns>
        public SeparatorFormat Insert(int index, string strName, SeparatorFormat colCopy)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(strName, colCopy);
            _Insert(index, cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Inserts a new SeparatorFormat using the next available name.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="strName">The name.</param>
        /// <returns>The SeparatorFormat.</returns>
        public SeparatorFormat InsertNextName(int index, string strName)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(_FindNextName(strName, true));
            _Insert(index, cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Inserts a new SeparatorFormat using the next available name.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="strName">The name.</param>
        /// <param name="colCopy">The format to copy.</param>
        /// <returns>The SeparatorFormat.</returns>
        public SeparatorFormat InsertNextName(int index, string strName, SeparatorFormat colCopy)
        {
            SeparatorFormat cmdAdd = new SeparatorFormat(_FindNextName(strName, true), colCopy);
            _Insert(index, cmdAdd);
            return cmdAdd;
        }

        /// <summary>
        /// Removes the specified instance.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Remove(SeparatorFormat value)
        {
            int intFind = _lstSeparatorFormats.IndexOf(value);
            if (intFind != -1)
            {
                SeparatorFormat cmdRemove = _lstSeparatorFormats[intFind];
                OnSeparatorFormatChange(SeparatorFormatChangeType.Removing, intFind);
                _lstSeparatorFormats.RemoveAt(intFind);
                cmdRemove.Parent = null;
                _UpdateOrdinals(intFind);
                // Removing is raised while the item is still in the list so listeners can read it
                // at that index; Removed is raised after the later ordinals have shifted down.
                OnSeparatorFormatChange(SeparatorFormatChangeType.Removed, intFind);
            }
        }

        /// <summary>
        /// Removes the format with the specified name.
        /// </summary>
        /// <param name="strName">The name.</param>
        public void Remove(string strName)
        {
            int intFind = _FindByName(strName);
            if (intFind != -1)
            {
                SeparatorFormat cmdRemove = _lstSeparatorFormats[intFind];
                OnSeparatorFormatChange(SeparatorFormatChangeType.Removing, intFind);
                _lstSeparatorFormats.RemoveAt(intFind);
                cmdRemove.Parent = null;
                _UpdateOrdinals(intFind);
                OnSeparatorFormatChange(SeparatorFormatChangeType.Removed, intFind);
            }
        }

        /// <summary>
        /// Removes a collection of SeparatorFormats from the collection.
        /// </summary>
        /// <param name="values">The SeparatorFormats.</param>
        public void Remove(IEnumerable<SeparatorFormat> values)
        {
            // If the argument is this collection itself, removing while iterating makes the
            // enumerator throw; RemoveInvalid avoids this by passing a separate list.
            foreach (SeparatorFormat value in values)
            {
                Remove(value);
            }
        }

        /// <summary>
        /// Removes the SeparatorFormat at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            // An index out of range throws before any event is raised.
            SeparatorFormat cmdRemove = _lstSeparatorFormats[index];
            OnSeparatorFormatChange(SeparatorFormatChangeType.Removing, index);
            _lstSeparatorFormats.RemoveAt(index);
            cmdRemove.Parent = null;
            _UpdateOrdinals(index);
            OnSeparatorFormatChange(SeparatorFormatChangeType.Removed, index);
        }

        /// <summary>
        /// Clears this collection.
        /// </summary>
        public void Clear()
        {
            if (_lstSeparatorFormats.Count > 0)
            {
                // Every format is detached first so its ordinal becomes -1 before the list is
                // emptied; an empty collection raises no event.
                foreach (SeparatorFormat cmdClear in _lstSeparatorFormats)
                {
                    cmdClear.Parent = null;
                }

                _lstSeparatorFormats.Clear();
                OnSeparatorFormatChange(SeparatorFormatChangeType.Reset, -1);
            }
        }

        /// <summary>
        /// Indexes of the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The index.</returns>
        public int IndexOf(SeparatorFormat value)
        {
            return _lstSeparatorFormats.IndexOf(value);
        }

        /// <summary>
        /// Indexes the of the specified name.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <returns>The index.</returns>
        public int IndexOf(string strName)
        {
            for (int intIndex = 0; intIndex < _lstSeparatorFormats.Count; intIndex++)
            {
                if (string.Compare(_lstSeparatorFormats[intIndex].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return intIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// Determines whether the specified name is contained in this collection.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <returns><c>True</c> if the collection contains the specified name.</returns>
        public bool Contains(string strName)
        {
            return IndexOf(strName) != -1;
        }

        /// <summary>
        /// Determines whether the specified SeparatorFormat is contained in this collection.
        /// </summary>
        /// <param name="value">The SeparatorFormat.</param>
        /// <returns><c>True</c> if the collection contains the specified SeparatorFormat.</returns>
        public bool Contains(SeparatorFormat value)
        {
            return _lstSeparatorFormats.Contains(value);
        }

        /// <summary>
        /// Finds the defaults.
        /// </summary>
        /// <returns>The default or <c>null</c> if it could not be found.</returns>
        public SeparatorFormat FindDefault()
        {
            // SingleOrDefault throws if more than one format is marked default, which holds only
            // while each default is set through the Default setter.
            return _lstSeparatorFormats.SingleOrDefault(column => column.Default);
        }

        /// <summary>
        /// Gets the valid SeparatorFormats.
        /// </summary>
        /// <returns>The valid SeparatorFormats.</returns>
        public IEnumerable<SeparatorFormat> ValidSeparatorFormats()
        {
            return _lstSeparatorFormats.Where(item => item.IsValid());
        }

        /// <summary>
        /// Removes all SeparatorFormats that are invalid.
        /// </summary>
        public void RemoveInvalid()
        {
            List<SeparatorFormat> lstInvalid = new List<SeparatorFormat>(_lstSeparatorFormats.Where(item => !item.IsValid()));
            Remove(lstInvalid);
        }

        /// <summary>
        /// Hard resets the SeparatorFormats to defaults.
        /// </summary>
        public void ResetDefaults()
        {
            Clear();
            SeparatorFormat cfsCommas = Add("Comma Separated");
            cfsCommas.FieldOpen = "\"";
            cfsCommas.FieldClose = "\"";
            cfsCommas.FieldSeparate = ",";
            cfsCommas.AlwaysSurround = false;
            cfsCommas.IncludeHeader = true;
            // This format reuses the first name on purpose; MakeDisplayName tells the two apart by
            // the header suffix.
            SeparatorFormat cfsCommasNoHeader = Add("Comma Separated");
            cfsCommasNoHeader.FieldOpen = "\"";
            cfsCommasNoHeader.FieldClose = "\"";
            cfsCommasNoHeader.FieldSeparate = ",";
            cfsCommasNoHeader.AlwaysSurround = false;
            cfsCommasNoHeader.IncludeHeader = false;
            SeparatorFormat cfsTabs = Add("Tab Separated");
            cfsTabs.FieldOpen = string.Empty;
            cfsTabs.FieldClose = string.Empty;
            // "Tab" is a named token that is decoded by TokenSet.DecodeChar, not a literal
            // separator string.
            cfsTabs.FieldSeparate = "Tab";
            cfsTabs.AlwaysSurround = false;
            cfsTabs.IncludeHeader = true;
            // Setting this after the earlier formats have been added lets CheckDefault clear any
            // other default in the collection.
            cfsTabs.Default = true;
            SeparatorFormat cfsTabsNoHeader = Add("Tab Separated");
            cfsTabsNoHeader.FieldOpen = string.Empty;
            cfsTabsNoHeader.FieldClose = string.Empty;
            cfsTabsNoHeader.FieldSeparate = "Tab";
            cfsTabsNoHeader.AlwaysSurround = false;
            cfsTabsNoHeader.IncludeHeader = false;
            SeparatorFormat cfsTextOnly = Add("Text Only");
            cfsTextOnly.FieldOpen = string.Empty;
            cfsTextOnly.FieldClose = string.Empty;
            // An empty separator makes IsValid return false, so RemoveInvalid will drop this
            // format.
            cfsTextOnly.FieldSeparate = string.Empty;
            cfsTextOnly.AlwaysSurround = false;
            cfsTextOnly.IncludeHeader = false;
        }

        /// <summary>
        /// Occurs when the collection or one of its formats has changed.
        /// </summary>
        public event SeparatorFormatChangeEventHandler SeparatorFormatChange
        {
            add
            {
                _evtSeparatorFormatChange += value;
            }

            remove
            {
                _evtSeparatorFormatChange -= value;
            }
        }

        /// <summary>
        /// Called when the collection or one of its formats has changed.
        /// </summary>
        /// <param name="lctChange">The change.</param>
        /// <param name="intIndex">The index.</param>
        protected internal virtual void OnSeparatorFormatChange(SeparatorFormatChangeType lctChange, int intIndex)
        {
            // The count goes up even when no handler is attached, so ChangeCount tracks every
            // change.
            _intChangeCount++;
            if (_evtSeparatorFormatChange != null)
            {
                _evtSeparatorFormatChange(this, new SeparatorFormatChangeEventArgs(lctChange, intIndex));
            }
        }

        /// <summary>
        /// Sets from another instance.
        /// </summary>
        /// <param name="rcSource">The source.</param>
        internal void SetFrom(SeparatorFormatCollection rcSource)
        {
            // Unlike Clear, the old formats are not detached here, so they keep their parent and
            // their edits still raise events on this collection.
            _lstSeparatorFormats.Clear();
            for (int intIndex = 0; intIndex < rcSource._lstSeparatorFormats.Count; intIndex++)
            {
                SeparatorFormat sfmtNew = new SeparatorFormat(rcSource._lstSeparatorFormats[intIndex]);
                sfmtNew.Parent = this;
                _lstSeparatorFormats.Add(sfmtNew);
            }

            _UpdateOrdinals(0);
            OnSeparatorFormatChange(
                SeparatorFormatChangeType.Reset, 
                -1);
        }

        /// <summary>
        /// Fires the changed.
        /// </summary>
        /// <param name="intSeparatorFormat">The ordinal of the SeparatorFormat changed.</param>
        internal void FireChanged(int intSeparatorFormat)
        {
            OnSeparatorFormatChange(SeparatorFormatChangeType.Changed, intSeparatorFormat);
        }

        /// <summary>
        /// Checks the defaults.
        /// </summary>
        /// <param name="intSeparatorFormat">The ordinal of the SeparatorFormat to ignore.</param>
        internal void CheckDefault(int intSeparatorFormat)
        {
            // The loop depends on the ordinal of the format being set equal to its index in the
            // list; a detached caller passes -1 and so clears every default.
            for (int intIndex = 0; intIndex < _lstSeparatorFormats.Count; intIndex++)
            {
                if (intIndex != intSeparatorFormat)
                {
                    _lstSeparatorFormats[intIndex].Default = false;
                }
            }
        }

        /// <summary>
        /// Moves to.
        /// </summary>
        /// <param name="cvMove">The SeparatorFormat to move.</param>
        /// <param name="nNewPos">The new position.</param>
        /// <returns><c>true</c> if it moved.</returns>
        internal bool MoveTo(SeparatorFormat cvMove, int nNewPos)
        {
            int intOld = _lstSeparatorFormats.IndexOf(cvMove);
            if (intOld != -1 && nNewPos >= 0 && (nNewPos < _lstSeparatorFormats.Count))
            {
                // A move is reported as Removing, Removed and then Added, so a bound view can
                // replay it as a remove followed by an insert.
                OnSeparatorFormatChange(SeparatorFormatChangeType.Removing, intOld);
                _lstSeparatorFormats.RemoveAt(intOld);
                OnSeparatorFormatChange(SeparatorFormatChangeType.Removed, intOld);
                _lstSeparatorFormats.Insert(nNewPos, cvMove);
                // Only the span from the lower of the two positions changes, for example a move
                // from 4 to 1 renumbers 1 to the end.
                _UpdateOrdinals(Math.Min(intOld, nNewPos));
                OnSeparatorFormatChange(SeparatorFormatChangeType.Added, nNewPos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the specified SeparatorFormat by an amount.
        /// </summary>
        /// <param name="cvMove">The SeparatorFormat.</param>
        /// <param name="nAmount">The amount.</param>
        /// <returns><c>true</c> if moved.</returns>
        internal bool MoveItem(SeparatorFormat cvMove, int nAmount)
        {
            int intOld = _lstSeparatorFormats.IndexOf(cvMove);
            if (intOld != -1)
            {
                // For example, an item at position 2 moved by -3 would go to -1, which is out of
                // range, so nothing happens and false is returned.
                int intNew = intOld + nAmount;
                if (intNew >= 0 && (intNew < _lstSeparatorFormats.Count))
                {
                    OnSeparatorFormatChange(SeparatorFormatChangeType.Removing, intOld);
                    _lstSeparatorFormats.RemoveAt(intOld);
                    OnSeparatorFormatChange(SeparatorFormatChangeType.Removed, intOld);
                    _lstSeparatorFormats.Insert(intNew, cvMove);
                    _UpdateOrdinals(Math.Min(intOld, intNew));
                    OnSeparatorFormatChange(SeparatorFormatChangeType.Added, intNew);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the next name.
        /// </summary>
        /// <param name="strName">The name.</param>
        /// <param name="bTryOrigional">The try origional.</param>
        /// <returns>The next name.</returns>
        private string _FindNextName(string strName, bool bTryOrigional)
        {
            strName = SeparatorFormat.CleanName(strName);
            int intIndex;
            string strTest;
            if (bTryOrigional)
            {
                // When the plain name is taken the numbering starts at 2, so the results run
                // "Name", then "Name 2", then "Name 3".
                intIndex = 2;
                strTest = strName;
            }
            else
            {
                intIndex = 1;
                strTest = string.Format("{0} {1}", strName, intIndex++);
            }

            // Contains ignores case, so "name 2" blocks "Name 2" as well.
            while (Contains(strTest))
            {
                strTest = string.Format("{0} {1}", strName, intIndex++);
            }

            return strTest;
        }

        /// <summary>
        /// Adds a format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The index.</returns>
        private int _Add(SeparatorFormat value)
        {
            int intIndex = _lstSeparatorFormats.Count;
            value.Parent = this;
            _lstSeparatorFormats.Add(value);
            // Only the new last item needs an ordinal, which equals its index.
            _UpdateOrdinals(intIndex);
            OnSeparatorFormatChange(SeparatorFormatChangeType.Added, intIndex);
            return intIndex;
        }

        /// <summary>
        /// Inserts the specified value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        private void _Insert(int index, SeparatorFormat value)
        {
            value.Parent = this;
            _lstSeparatorFormats.Insert(index, value);
            // Every item from the insertion point onward moves up by one, so all of them are
            // renumbered.
            _UpdateOrdinals(index);
            OnSeparatorFormatChange(SeparatorFormatChangeType.Added, index);
        }

        /// <summary>
        /// Updates the ordinals starting at.
        /// </summary>
        /// <param name="intStart">The start position.</param>
        private void _UpdateOrdinals(int intStart)
        {
            for (int intIndex = intStart; intIndex < _lstSeparatorFormats.Count; intIndex++)
            {
                _lstSeparatorFormats[intIndex].Ordinal = intIndex;
            }
        }

        /// <summary>
        /// Finds the by name.
        /// </summary>
        /// <param name="strName">The value.</param>
        /// <returns>The ordinal.</returns>
        private int _FindByName(string strName)
        {
            for (int intIndex = 0; intIndex < _lstSeparatorFormats.Count; intIndex++)
            {
                if (string.Compare(strName, this[intIndex].Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The first match wins, so later formats with the same name cannot be reached
                    // by name.
                    return intIndex;
                }
            }

            return -1;
        }
    }
}
