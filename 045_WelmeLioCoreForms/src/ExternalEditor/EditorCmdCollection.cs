using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Forms.ExternalEditor
{
    /// <summary>
    /// Collection of Editors, can (should) be used where ever a List is desireable
    /// </summary>
    public class EditorCmdCollection : IEnumerable<EditorCmd>
    {
        private int _intChangeCount;
        private event EditorCmdChangeEventHandler _evtEditorCmdChange;

        private readonly List<EditorCmd> _lstEditorCmds = new List<EditorCmd>();

        public EditorCmdCollection()
        {
        }

        /// <summary>
        /// Copying the commands and setting their parents raises no events, because there are no
        /// listeners yet. The ordinals come straight from the source commands.
        /// </summary>
        internal EditorCmdCollection(EditorCmdCollection ccCopy)
        {
            EditorCmd eNew;
            foreach (EditorCmd ccCopyFrom in ccCopy)
            {
                eNew = new EditorCmd(ccCopyFrom);
                eNew.Parent = this;
                _lstEditorCmds.Add(eNew);
            }
        }

        /// <summary>
        /// Gets the number of EditorCmds in the collection
        /// </summary>
        public int Count
        {
            get { return _lstEditorCmds.Count; }
        }

        /// <summary>
        /// Gets the EditorCmd at the index. Same as _lstEditorCmds[index]
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public EditorCmd this[int index]
        {
            get { return _lstEditorCmds[index]; }
        }

        /// <summary>
        /// Gets the EditorCmd with the matching name, ignoring case. Returns null if not found
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public EditorCmd this[string strName]
        {
            get
            {
                int nIndex = _FindByName(strName);
                if (nIndex != -1)
                    return _lstEditorCmds[nIndex];
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets and sets the amount of changes that should be considered the change count of the whole collection.
        /// Setting this is mainly used as a hack when we want to mark something altered that is not based on changing one of these things
        /// For EditorCmdCollection typically you only are concerned with adds, removes and changes, but in some features of the plugin we track other aspects 
        /// of what is going on with the ordering and constraints, and allow the displayed subset to be altered. Those actions don't necessarily alter
        /// our collection of EditorCmds, so we can use this to cause the collection to be marked as changed
        /// </summary>
        public int ChangeCount
        {
            get { return _intChangeCount; }
            set { _intChangeCount = value; }
        }

        #region Adding

        /// <summary>
        /// Adds an EditorCmd to the end of the collection.
        /// </summary>
        /// <param name="column">The EditorCmd to add</param>
        /// <returns>True if the EditorCmd was added, false if it was already in the collection.</returns>
        internal bool Add(EditorCmd column)
        {
            // Contains compares names with case-sensitive Equals. A name that differs only in case
            // passes this check and is then rejected by _Add, which throws.
            if (!_lstEditorCmds.Contains(column))
            {
                _Add(column);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Adds a EditorCmd with the specified name to the collection
        /// </summary>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <returns>The EditorCmd that was created to add to the collection.</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException if strName is empty, or is the same as one already in the collection</exception>
        public EditorCmd Add(string strName)
        {
            EditorCmd eToAdd = new EditorCmd(strName);
            _Add(eToAdd);
            return eToAdd;
        }

        /// <summary>
        /// Adds a EditorCmd with the specified name to the collection copying the properties from the source column
        /// </summary>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <param name="colCopy">The source EditorCmd to copy the properties from</param>
        /// <returns>The EditorCmd that was created to add to the collection.</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException if strName is empty, or is the same as one already in the collection</exception>
        public EditorCmd Add(string strName, EditorCmd colCopy)
        {
            EditorCmd eToAdd = new EditorCmd(strName, colCopy);
            _Add(eToAdd);
            return eToAdd;
        }

        /// <summary>
        /// Appends the passed in collection of editor commands to this collection
        /// </summary>
        /// <param name="ccSource">Collection of editor commands to append</param>
        public void Add(EditorCmdCollection ccSource)
        {
            EditorCmd eNew;
            // The new items are added directly to the list, without checking for duplicate names.
            // Listeners get one Reset event instead of one Added event for each item.
            int nStart = _lstEditorCmds.Count;
            foreach (EditorCmd ccCopyFrom in ccSource)
            {
                eNew = new EditorCmd(ccCopyFrom);
                eNew.Parent = this;
                _lstEditorCmds.Add(eNew);
            }
            _UpdateOrdinals(nStart);
            OnEditorCmdChange(EditorCmdChangeType.Reset, -1);
        }

        /// <summary>
        /// Adds a EditorCmd to this collection with the specified name, but if the name is a duplicate it adds a space and 2 to the end
        /// and if that already exists it adds a space and 3 and so on until it finds one that doesn't exist
        /// </summary>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <returns>The EditorCmd that was created to add to the collection</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException is strName is empty</exception>
        public EditorCmd AddNextName(string strName)
        {
            // With bTryOrigional set to true the name is tried as given first, then "Name 2",
            // "Name 3" and so on. The result is always free, so _Add will not throw for a
            // duplicate name.
            EditorCmd eNew = new EditorCmd(_FindNextName(strName, true));
            _Add(eNew);
            return eNew;
        }

        /// <summary>    
        /// Adds a EditorCmd to this collection with the specified name, but if the name is a duplicate it adds a space and 2 to the end
        /// and if that already exists it adds a space and 3 and so on until it finds one that doesn't exist. It Copies the properties from
        /// the source column passed in
        /// </summary>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <param name="colCopy">The source EditorCmd to copy the properties from</param>
        /// <returns>The EditorCmd that was created to add to the collection</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException is strName is empty</exception>
        public EditorCmd AddNextName(string strName, EditorCmd colCopy)
        {
            EditorCmd eNew = new EditorCmd(_FindNextName(strName, true), colCopy);
            _Add(eNew);
            return eNew;
        }
        #endregion

        #region Insert
        /// <summary>
        /// Inserts a EditorCmd into the specified position.
        /// </summary>
        /// <param name="index">The position to insert the EditorCmd</param>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <returns>The EditorCmd that was created to insert into the collection</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException if strName is empty, or is the same as one already in the collection</exception>
        public EditorCmd Insert(int index, string strName)
        {
            EditorCmd eToAdd = new EditorCmd(strName);
            _Insert(index, eToAdd);
            return eToAdd;
        }


        /// <summary>
        /// Inserts a EditorCmd into the specified position and copies the properties from the source column
        /// </summary>
        /// <param name="index">The position to insert the EditorCmd</param>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <param name="colCopy">The source EditorCmd to copy the properties from</param>
        /// <returns>The EditorCmd that was created to insert into the collection</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException if strName is empty, or is the same as one already in the collection</exception>
        public EditorCmd Insert(int index, string strName, EditorCmd colCopy)
        {
            EditorCmd eToAdd = new EditorCmd(strName, colCopy);
            _Insert(index, eToAdd);
            return eToAdd;
        }

        /// <summary>
        /// Inserts a EditorCmd into this collection with the specified name, but if the name is a duplicate it adds a space and 2 to the end
        /// and if that already exists it adds a space and 3 and so on until it finds one that doesn't exist
        /// </summary>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <returns>The EditorCmd that was created to add to the collection</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException is strName is empty</exception>
        public EditorCmd InsertNextName(int index, string strName)
        {
            EditorCmd eNew = new EditorCmd(_FindNextName(strName, true));
            _Insert(index, eNew);
            return eNew;
        }

        /// <summary>    
        /// Inserts a EditorCmd into this collection with the specified name, but if the name is a duplicate it adds a space and 2 to the end
        /// and if that already exists it adds a space and 3 and so on until it finds one that doesn't exist. It Copies the properties from
        /// the source column passed in
        /// </summary>
        /// <param name="strName">The name of the new EditorCmd, cannot be empty and must be unique in the collection</param>
        /// <param name="colCopy">The source EditorCmd to copy the properties from</param>
        /// <returns>The EditorCmd that was created to add to the collection</returns>
        /// <exception cref="ArgumentException">Throws ArgumentException is strName is empty</exception>
        public EditorCmd InsertNextName(int index, string strName, EditorCmd colCopy)
        {
            EditorCmd eNew = new EditorCmd(_FindNextName(strName, true), colCopy);
            _Insert(index, eNew);
            return eNew;
        }

        #endregion
        #region Removing
        /// <summary>
        /// Removes the EditorCmd with the specified reference from the collection.
        /// If none of the colums refer back to this reference that is passed in this is a NOP
        /// </summary>
        /// <param name="value">Reference to the EditorCmd to remove from the collection.</param>
        public void Remove(EditorCmd value)
        {
            int nIndex = _lstEditorCmds.IndexOf(value);
            if (nIndex != -1)
            {
                EditorCmd eofTemp = _lstEditorCmds[nIndex];
                // Removing is raised while the item is still in the list at nIndex, so the view
                // collection can drop its row at the same index. Removed comes after the ordinals
                // have been shifted.
                OnEditorCmdChange(EditorCmdChangeType.Removing, nIndex);
                _lstEditorCmds.RemoveAt(nIndex);
                // Detaching sets the removed item's ordinal back to -1.
                eofTemp.Parent = null;
                // Everything after the removed position moves down by one. For example, removing
                // index 1 from 4 items turns ordinals 2 and 3 into 1 and 2.
                _UpdateOrdinals(nIndex);
                OnEditorCmdChange(EditorCmdChangeType.Removed, nIndex);
            }
        }

        /// <summary>
        /// Removes the EditorCmd with the specified name from the collection.
        /// IF none of the columns have the name that is passed in this is a NOP
        /// </summary>
        /// <param name="strName">Name of the EditorCmd to remove from the collection.</param>
        public void Remove(string strName)
        {
            int nIndex = _FindByName(strName);
            if (nIndex != -1)
            {
                EditorCmd eofTemp = _lstEditorCmds[nIndex];
                OnEditorCmdChange(EditorCmdChangeType.Removing, nIndex);
                _lstEditorCmds.RemoveAt(nIndex);
                eofTemp.Parent = null;
                _UpdateOrdinals(nIndex);
                OnEditorCmdChange(EditorCmdChangeType.Removed, nIndex);
            }
        }

        /// <summary>
        /// Removes each of the specified EditorCmds from the collection.
        /// Like the other remove methods any not in the collection are ignored
        /// so only individual removes are processed
        /// </summary>
        /// <param name="values"></param>
        public void Remove(IEnumerable<EditorCmd> values)
        {
            // Passing this collection's own live enumeration would change the list while it is
            // being enumerated; RemoveInvalid copies the matches into a new list first.
            foreach (EditorCmd eofRemove in values)
            {
                Remove(eofRemove);
            }
        }

        /// <summary>
        /// Removes the EditorCmd at the specifice index from the collection
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            // An index out of range throws before any event is raised.
            EditorCmd eofRemove = _lstEditorCmds[index];
            OnEditorCmdChange(EditorCmdChangeType.Removing, index);
            _lstEditorCmds.RemoveAt(index);
            eofRemove.Parent = null;
            _UpdateOrdinals(index);
            OnEditorCmdChange(EditorCmdChangeType.Removed, index);
        }

        /// <summary>
        /// Clears every EditorCmd from the collection leaving it with none
        /// </summary>
        public void Clear()
        {
            if (_lstEditorCmds.Count > 0)
            {
                // Parents are cleared before the list is emptied, so every command ends up
                // detached with an ordinal of -1. Only a single Reset is raised, and nothing
                // happens when the list is already empty.
                foreach (EditorCmd eofRemove in _lstEditorCmds)
                {
                    //detach each one
                    eofRemove.Parent = null;
                }
                _lstEditorCmds.Clear();
                OnEditorCmdChange(EditorCmdChangeType.Reset, -1);
            }
        }

        #endregion

        /// <summary>
        /// Gets the index of the EditorCmd that was passed in. -1 if not found.
        /// </summary>
        /// <param name="value">The EditorCmd to find</param>
        /// <returns>-1 if not found, the index if it was found</returns>
        public int IndexOf(EditorCmd value)
        {
            return _lstEditorCmds.IndexOf(value);
        }

        /// <summary>
        /// Gets the index of the EditorCmd with the matching name. Ignores case.
        /// Returns -1 if not found
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public int IndexOf(string strName)
        {
            for (int nIndex = 0; nIndex < _lstEditorCmds.Count; nIndex++)
            {
                if (String.Compare(_lstEditorCmds[nIndex].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
                    return nIndex;
            }
            return -1;
        }

        /// <summary>
        /// Checks if the collection contains the EditorCmd with the specified name (ignores case)
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public bool Contains(string strName)
        {
            return IndexOf(strName) != -1;
        }

        /// <summary>
        /// Checks if the collection contains the EditorCmd that was passed in, using default comparer for the type in the list.
        /// NOT WHICH ONE IT MATCHES!
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(EditorCmd value)
        {
            return _lstEditorCmds.Contains(value);
        }

        /// <summary>
        /// Returns the first command whose extension matches, ignoring case, or null. The stored
        /// extensions have no dots, so ".txt" never matches.
        /// </summary>
        public EditorCmd FindForExtension(string strExtension)
        {
            for (int nIndex = 0; nIndex < _lstEditorCmds.Count; nIndex++)
            {
                if (String.Compare(_lstEditorCmds[nIndex].Extension, strExtension, StringComparison.OrdinalIgnoreCase) == 0)
                    return _lstEditorCmds[nIndex];
            }
            return null;
        }
        #region Implementation of IEnumerable<EditorCmd>

        public IEnumerator GetEnumerator()
        {
            return _lstEditorCmds.GetEnumerator();
        }
        IEnumerator<EditorCmd> IEnumerable<EditorCmd>.GetEnumerator()
        {
            return _lstEditorCmds.GetEnumerator();
        }

        /// <summary>
        /// Gets the editors that are valid
        /// </summary>
        /// <returns></returns>
        public IEnumerable<EditorCmd> ValidEditors()
        {
            // This is evaluated lazily, so the file system is checked each time the result is
            // enumerated.
            return _lstEditorCmds.Where(item => item.IsValid());
        }

        /// <summary>
        /// Removes all editors that are not valid. Only should be used when creating an instanc of the current plugin for examining the editors,
        /// so we don't need to be worried about showing removals or anything beyond that
        /// </summary>
        public void RemoveInvalid()
        {
            List<EditorCmd> listToRemove = new List<EditorCmd>(_lstEditorCmds.Where(item => item.IsValid() == false));
            Remove(listToRemove);
        }
        #endregion

        /// <summary>
        /// Nudges the change count of the collection so its marked as changed even if the actions
        /// done to it that are not reported by the events typically (such as sorting) should trigger changes
        /// that we can then check for IsChanged to determine if we wish to save that information still.
        /// </summary>
        public void NudgeChangeCount()
        {
            _intChangeCount++;
        }

        /// <summary>
        /// Event that is fired any time the collection is changed in one way or another
        /// </summary>
        public event EditorCmdChangeEventHandler EditorCmdChange
        {
            add { _evtEditorCmdChange += value; }
            remove { _evtEditorCmdChange -= value; }
        }

        /// <summary>
        /// Protected virtual used to raise the editorcmdchange event
        /// </summary>
        /// <param name="lctChange"></param>
        /// <param name="nIndex"></param>
        protected internal virtual void OnEditorCmdChange(EditorCmdChangeType lctChange, int nIndex)
        {
            // Every event that is raised also increases the collection's change count, so one move
            // adds three.
            _intChangeCount++;
            if (_evtEditorCmdChange != null)
                _evtEditorCmdChange(this, new EditorCmdChangeEventArgs(lctChange, nIndex));
        }

        #region Internal

        internal EditorCmd.Difference GetDifference(EditorCmdCollection ccCompare)
        {
            // A different count is always structural. Otherwise the items are compared by
            // position, so reordering the same commands also counts as structural.
            if(ccCompare.Count != Count)
                return EditorCmd.Difference.Structure;

            int nFoundDifference = 0;
            for(int nIndex = 0; nIndex < Count; nIndex++)
            {
                switch(this[nIndex].GetDifference(ccCompare[nIndex]))
                {
                    case EditorCmd.Difference.Structure:
                        return EditorCmd.Difference.Structure;
                    case EditorCmd.Difference.Visual:
                        nFoundDifference++;
                        break;
                }
            }
            return nFoundDifference > 0 ? EditorCmd.Difference.Visual : EditorCmd.Difference.None;
        }

        internal void SetFrom(EditorCmdCollection rcSource)
        {
            // Old commands are dropped without clearing their Parent, so they still point at this
            // collection. The source list is read directly and not enumerated.
            _lstEditorCmds.Clear();
            for (int nIndex = 0; nIndex < rcSource._lstEditorCmds.Count; nIndex++)
            {
                EditorCmd eofNew = new EditorCmd(rcSource._lstEditorCmds[nIndex]);
                eofNew.Parent = this;
                _lstEditorCmds.Add(eofNew);
            }
            _UpdateOrdinals(0);
            OnEditorCmdChange(EditorCmdChangeType.Reset, -1);
        }

        /// <summary>
        /// Called by the EditorCmd when its Name, Extension, ExePath or CommandLine have been changed so that
        /// it can track that the collection as a whole has been changed
        /// </summary>
        /// <param name="intEditorCmd">The ordinal of the EditorCmd that changed</param>
        internal void FireChanged(int intEditorCmd)
        {
            OnEditorCmdChange(EditorCmdChangeType.Changed, intEditorCmd);
        }

        /// <summary>
        /// Allows the user to move a EditorCmd to a new position within the collection
        /// Actually remove and insert it at the new position
        /// </summary>
        /// <param name="cvMove"></param>
        /// <param name="nNewPos"></param>
        /// <returns></returns>
        internal bool MoveTo(EditorCmd cvMove, int nNewPos)
        {
            int nOldPos = _lstEditorCmds.IndexOf(cvMove);
            // The target must already be a valid index, 0 to Count-1. Moving to Count, past the
            // end, returns false.
            if (nOldPos != -1 && nNewPos >= 0 && nNewPos < _lstEditorCmds.Count)
            {
                // The event order is Removing, Removed, then Added. The view removes its row on
                // Removing and inserts a new view on Added, so the item's icon is loaded again.
                OnEditorCmdChange(EditorCmdChangeType.Removing, nOldPos);
                _lstEditorCmds.RemoveAt(nOldPos);
                OnEditorCmdChange(EditorCmdChangeType.Removed, nOldPos);
                _lstEditorCmds.Insert(nNewPos, cvMove);
                // Only the span between the old and new position changes. Updating from the
                // smaller index onwards covers it, for example moving 3 to 1 updates 1 to the end.
                _UpdateOrdinals(Math.Min(nOldPos, nNewPos));
                OnEditorCmdChange(EditorCmdChangeType.Added, nNewPos);
                return true;
            }
            else
                return false;
        }

        internal bool MoveItem(EditorCmd cvMove, int nAmount)
        {
            int nOldPos = _lstEditorCmds.IndexOf(cvMove);
            if(nOldPos != -1)
            {
                // nAmount is relative, so -1 moves up one place. A result outside the list leaves
                // everything unchanged and returns false.
                int nNewPos = nOldPos + nAmount;
                if(nNewPos >= 0 && nNewPos < _lstEditorCmds.Count)
                {
                    OnEditorCmdChange(EditorCmdChangeType.Removing, nOldPos);
                    _lstEditorCmds.RemoveAt(nOldPos);
                    OnEditorCmdChange(EditorCmdChangeType.Removed, nOldPos);
                    _lstEditorCmds.Insert(nNewPos, cvMove);
                    _UpdateOrdinals(Math.Min(nOldPos, nNewPos));
                    OnEditorCmdChange(EditorCmdChangeType.Added, nNewPos);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Private

        /// <summary>
        /// Finds the next available name not existing in the collection starting with the passed in name.
        /// When trying the original the first pass is the passed in name. All others have a space and a number appended
        /// <example>
        /// _FindNextName("Editor", true) will return Editor if its not in the collection, or Editor 2 if it is in the collection
        /// </example>
        /// </summary>
        /// <param name="strName">The name of the first one to try</param>
        /// <returns>The name of a EditorCmd that does not exist in this collection</returns>
        private string _FindNextName(string strName, bool bTryOrigional)
        {
            strName = EditorCmd.CleanName(strName);

            string strCheckName;
            int nAppend;
            if (bTryOrigional)
            {
                nAppend = 2;
                strCheckName = strName;
            }
            else
            {
                nAppend = 1;
                // Without trying the original name, numbering starts at 1, so "Editor" gives
                // "Editor 1" first.
                strCheckName = String.Format("{0} {1}", strName, nAppend++);
            }

            // Contains(string) ignores case, so "editor 2" already present makes the loop skip to
            // "Editor 3".
            while (Contains(strCheckName))
            {
                strCheckName = String.Format("{0} {1}", strName, nAppend++);
            }

            return strCheckName;
        }

        /// <summary>
        /// Adds the specified EditorCmd
        /// </summary>
        /// <param name="value"></param>
        private int _Add(EditorCmd value)
        {
            // This duplicate check ignores case, to match the lookups by name.
            if (Contains(value.Name))
                throw new ArgumentException("A EditorCmd with name '" + value.Name + "' already exists on the EditorCmdCollection", "EditorCmd");

            int nInsertPos = _lstEditorCmds.Count;
            // The parent is set before the item is added, and the ordinal after it, so the Added
            // event already sees a correct ordinal.
            value.Parent = this;
            _lstEditorCmds.Add(value);
            _UpdateOrdinals(nInsertPos);
            OnEditorCmdChange(EditorCmdChangeType.Added, nInsertPos);
            return nInsertPos;
        }

        /// <summary>
        /// Inserts the specified EditorCmd at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        private void _Insert(int index, EditorCmd value)
        {
            if (Contains(value.Name))
                throw new ArgumentException("A EditorCmd with name '" + value.Name + "' already exists on the EditorCmdCollection", "EditorCmd");

            value.Parent = this;
            // The index must be between 0 and Count, or List.Insert throws. The parent has already
            // been set at that point.
            _lstEditorCmds.Insert(index, value);
            _UpdateOrdinals(index);
            OnEditorCmdChange(EditorCmdChangeType.Added, index);
        }

        /// <summary>
        /// Updates the ordinals starting with the passed in position.
        /// </summary>
        /// <param name="intStart">The position to start updating from</param>
        private void _UpdateOrdinals(int intStart)
        {
            //must update all the internal ordinals of everything moved
            for (int nPos = intStart; nPos < _lstEditorCmds.Count; nPos++)
            {
                _lstEditorCmds[nPos].Ordinal = nPos;
            }
        }

        /// <summary>
        /// Finds the first EditorCmd with the specified name. Ignores case. -1 if not found
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        private int _FindByName(string strName)
        {
            for (int nTryIndex = 0; nTryIndex < _lstEditorCmds.Count; nTryIndex++)
            {
                if (String.Compare(strName, this[nTryIndex].Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return nTryIndex;
            }
            return -1;
        }
        #endregion
    }
}
