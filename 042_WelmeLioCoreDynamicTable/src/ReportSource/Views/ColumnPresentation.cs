/*
 * Keeps an ordered list of Column objects together with an IDIndex32 built over that same list, so
 * columns can be found by position, by id or by case-insensitive name. The internal Add, Update,
 * Insert, Remove and Clear methods change the list, keep the index in step, and report the
 * affected position through ColumnChange. Remove raises Removing before the change and Removed
 * after it. HoldEvents and ReleaseEvents wrap batch work so that listeners can get one Reset
 * instead of many single notices. AlignOrder reorders the columns to match another collection
 * without raising any event.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    public class ColumnPresentation 
        : IColumnCollection
    {
        #region Fields (4) 

        /// <summary>
        /// Built over _lstEntries in the constructor, so its parameterless Rebuild has to be called
        /// whenever the list is reordered or cleared behind its back.
        /// </summary>
        private readonly IDIndex32<Column> _riIndex;
        private readonly List<Column> _lstEntries = new List<Column>();
        /// <summary>
        /// While true, OnColumnChanged discards notices instead of queuing them.
        /// </summary>
        private bool _bHoldEvents;

        #endregion Fields 

        #region Constructors (1) 

        internal ColumnPresentation() 
        {
            _riIndex = new IDIndex32<Column>(_lstEntries);
        }
        #endregion Constructors 


        #region Properties (3) 

        /// <summary>
        /// the current amount of columns
        /// </summary>
        public int Count
        {
            get { return _lstEntries.Count; }
        }

        public Column this[int index]
        {
            get { return _lstEntries[index]; }
        }

        public Column this[string strName]
        {
            get
            {
                // FindByName scans in list order and returns the first match, so with duplicate
                // names the lower index wins; no match gives null rather than an exception.
                int intIndex = FindByName(strName);
                if(intIndex != -1)
                    return _lstEntries[intIndex];
                return null;
            }
        }
        #endregion Properties 

        #region Implemented Interfaces (1) 

        #region IEnumeralbe<Column>

        public IEnumerator GetEnumerator()
        {
            return _lstEntries.GetEnumerator();
        }


        IEnumerator<Column> IEnumerable<Column>.GetEnumerator()
        {
            return _lstEntries.GetEnumerator();
        }
        #endregion

        #endregion Implemented Interfaces 

        #region Methods (15) 

        // Public Methods (7) 

        internal int Add(Column value)
        {
            // The current count is the position the new column will take; with 3 columns it lands
            // at index 3, and that value is both reported and returned.
            int nIndex = _lstEntries.Count;
            _lstEntries.Add(value);
            _riIndex.Add(value, nIndex);
            OnColumnChanged(ColumnChangeType.Added, nIndex);
            return nIndex;
        }

        internal bool Update(Column value)
        {
            // The replacement keeps the position of the entry the index finds for this value; if
            // none is found, -1 skips the swap, no event is raised and false is returned.
            int nIndex = _riIndex.GetIndex(value);
            if(nIndex >= 0)
            {
                _lstEntries.RemoveAt(nIndex);
                _lstEntries.Insert(nIndex, value);
                OnColumnChanged(ColumnChangeType.Changed, nIndex);
                return true;
            }
            return false;
        }

        internal void Insert(int index, Column value)
        {
            // Later entries shift up by one, and the event reports the requested index as an
            // addition.
            _lstEntries.Insert(index, value);
            _riIndex.Add(value, index);
            OnColumnChanged(ColumnChangeType.Added, index);
        }

        internal void Remove(Column value)
        {
            int nIndex = _riIndex.GetIndex(value);
            if (nIndex >= 0)
            {
                // Removing is raised while the column is still in the list and index, so handlers
                // can still read it at nIndex.
                OnColumnChanged(ColumnChangeType.Removing, nIndex);
                _riIndex.Remove(value);
                _lstEntries.RemoveAt(nIndex);
                OnColumnChanged(ColumnChangeType.Removed, nIndex);
            }
        }

        internal void Clear()
        {
            _lstEntries.Clear();
            // The index is rebuilt against the now empty list; Reset carries -1 because no single
            // position applies.
            _riIndex.Rebuild();
            OnColumnChanged(ColumnChangeType.Reset, -1);
        }

        public int IndexOf(Column value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// does a column id exist in the collection
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(Column value)
        {
            return _riIndex.Contains(value);
        }

        /// <summary>
        /// find our a column by id
        /// </summary>
        /// <param name="uintID"></param>
        /// <returns></returns>
        public Column FindID(uint uintID)
        {
            return _riIndex[uintID];
        }

        /// <summary>
        /// gets the index of the supplied Column object
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetIndex(Column value)
        {
            return _riIndex.GetIndex(value);
        }

        /// <summary>
        /// get an index by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetIndexByID(uint id)
        {
            return _riIndex.GetIndexByID(id);
        }

        /// <summary>
        /// is an index in range
        /// </summary>
        /// <param name="intIndex"></param>
        /// <returns></returns>
        public bool IsIndexInRange(int intIndex)
        {
            // With 3 columns only 0, 1 and 2 pass; negative values and the count itself fail.
            return intIndex >= 0 && intIndex < _lstEntries.Count;
        }

        // Internal Methods (1) 

        /// <summary>
        /// Called when a view is cloned
        /// </summary>
        /// <param name="idrcSource"></param>
        internal void AlignOrder(IIdenifiableCollection<uint, Column> idrcSource)
        {
            IDIndexComparer32<Column> icmpParent = new IDIndexComparer32<Column>(idrcSource);
            // The comparer orders columns by their position in idrcSource; the index is rebuilt
            // afterwards because every stored position may have moved.
            _lstEntries.Sort(icmpParent);
            _riIndex.Rebuild();
        }

        #region EVENT: ColumnChange 

        private event ColumnChangeEventHandler _onColumnChanged;

        protected virtual void OnColumnChanged(
            ColumnChangeType lctChange, int nIndex)
        {
            // Notices raised while held are lost; ReleaseEvents(true) is how listeners learn that
            // something changed.
            if(_bHoldEvents)
                return;

            if(_onColumnChanged != null)
                _onColumnChanged(this, new ColumnChangeEventArgs(lctChange, nIndex));
        }

        public event ColumnChangeEventHandler ColumnChange
        {
            add { _onColumnChanged += value; }
            remove { _onColumnChanged -= value; }
        }



        #endregion

        protected internal void HoldEvents()
        {
            _bHoldEvents = true;
        }


        protected internal void ReleaseEvents(bool bFireReset)
        {
            _bHoldEvents = false;
            // Only a single Reset with index -1 is sent, whatever happened while events were held.
            if(bFireReset)
                OnColumnChanged(ColumnChangeType.Reset, -1);
        }
        #endregion Methods 

        #region Private Methods

        /// <summary>
        /// find a column by name (case insensitive)
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        private int FindByName(string strName)
        {
            for(int intLoop = 0; intLoop < _lstEntries.Count; intLoop++)
            {
                // Ordinal case-insensitive compare, so "Total" and "TOTAL" match.
                if(string.Compare(strName, this[intLoop].Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return intLoop;
                }
            }
            return -1;
        }

        #endregion
    }
}
