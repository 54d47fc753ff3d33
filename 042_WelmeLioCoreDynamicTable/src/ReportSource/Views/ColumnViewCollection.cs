/*
 * Keeps a per-view ordered list of ColumnView entries that mirrors a source ColumnCollection,
 * while letting each entry be hidden or moved. The owner first calls _UpdateSource, which binds a
 * source and empties the list, then SyncAll or SyncChanges to rebuild the entries. Both sync
 * methods first drop entries whose column left the source, then add or update entries for source
 * columns, matched by column ID. Each structural change goes through OnColumnViewChanged, which
 * clears the cached SourceDifferent answer, bumps ChangeCount and notifies ColumnViewChanged
 * listeners. Removing is raised before an entry leaves the list and Added after it arrives, so
 * handlers can read the entry at the reported index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    public class ColumnViewCollection : IColumnViewCollection
    {
        #region Fields

        /// <summary>
        /// Entries in view order, which can differ from the source order after moves or after
        /// SyncChanges.
        /// </summary>
        private readonly List<ColumnView> _lstEntries = new List<ColumnView>();
        /// <summary>
        /// Set only by _UpdateSource; the sync methods and SourceDifferent read it.
        /// </summary>
        private ColumnCollection _ccSource;
        /// <summary>
        /// When null, _SetWidth reports false and _GetWidth gives null.
        /// </summary>
        private IColumnWidthContainer _columnWidths;

        /// <summary>
        /// Incremented once per raised change event, so a single move adds two.
        /// </summary>
        private int _intChangeCount;
        /// <summary>
        /// Cached result of SourceDifferent; null means stale, and the next read recomputes it.
        /// </summary>
        private bool? _bSourceDifferent;

        #endregion

        #region Events

        private event ColumnViewChangedEventHandler _evtColumnViewChanged;

        #endregion

        #region Constructors

        internal ColumnViewCollection()
        {
        }

        #endregion

        #region Properties

        public IColumnWidthContainer ColumnWidths
        {
            get => (_columnWidths);
            set => (_columnWidths) = value;
        }

        public int Count => (_lstEntries.Count);

        /// <summary>
        /// Internal callers can compare two readings to see whether change events were raised in
        /// between.
        /// </summary>
        internal int ChangeCount
        {
            get => (_intChangeCount);
            set => (_intChangeCount) = value;
        }

        /// <summary>
        /// True when, over the positions both lists share, any entry's ID differs from the source
        /// column at the same index, or any entry is hidden. Example: source [A,B] with view [B,A]
        /// gives true, and view [A,B] with B hidden also gives true. Entries past the shorter
        /// length are not checked.
        /// </summary>
        public bool SourceDifferent
        {
            get
            {
                if (!_bSourceDifferent.HasValue)
                {
                    int nIndex = 0;
                    _bSourceDifferent = false;
                    while (nIndex < (_ccSource.Count) && nIndex < (_lstEntries.Count))
                    {
                        if ((_ccSource[nIndex].ID != (_lstEntries[nIndex].ID)) ||
                            (!_lstEntries[nIndex].Visible))
                        {
                            _bSourceDifferent = true;
                        }
                        nIndex++;
                    }
                }
                return (_bSourceDifferent.Value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Name lookup ignores case (ordinal) and returns the first match, or null when there is
        /// none.
        /// </summary>
        public ColumnView this[string strName]
        {
            get
            {
                int nFind = FindByName(strName);
                if (nFind != -1) return (_lstEntries[nFind]);
                else return (null);
            }
        }

        /// <summary>
        /// Matches by Column.ID rather than by reference, so a different Column object with the
        /// same ID still finds the entry.
        /// </summary>
        public ColumnView this[Column value]
        {
            get
            {
                int nFind = (IndexOf(value));
                if (nFind != -1) return (_lstEntries[nFind]);
                else return (null);
            }
        }

        /// <summary>
        /// The setter replaces an entry without raising an event or clearing the SourceDifferent
        /// cache.
        /// </summary>
        public ColumnView this[int index]
        {
            get => (_lstEntries[index]);
            set => _lstEntries[index] = (value);
        }

        public IEnumerator<ColumnView> GetEnumerator()
        {
            return (_lstEntries.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstEntries.GetEnumerator();
        }

        /// <summary>
        /// Forces the view into source order, so each source column ends at the same index here.
        /// Trace with source [A,B,C] and view [C,A]: step 0 finds A at 1 and moves it to 0, giving
        /// [A,C]; step 1 misses B and inserts it at 1; step 2 finds C already in place. Moved and
        /// in-place entries are updated when CheckVisible(bMakeVisible) or HasSourceChanged returns
        /// true. Only in-place updates raise Changed, because a moved entry has already raised
        /// Added.
        /// </summary>
        public void SyncAll(bool bMakeVisible)
        {
            ColumnView cvCurr;
            Column colCurr;
            int nFind;

            // Walking backwards keeps the indices of entries not yet visited valid while removing.
            for (int nSync = _lstEntries.Count - 1; nSync >= 0; nSync--)
            {
                cvCurr = this[nSync];
                if (!(_ccSource.Contains(cvCurr.Column)))
                {
                    OnColumnViewChanged(ColumnViewChangeType.Removing, nSync);
                    _lstEntries.RemoveAt(nSync);
                }
            }
            for (int nSync = 0; nSync < (_ccSource.Count); nSync++)
            {
                colCurr = _ccSource[nSync];
                nFind = FindByValue(colCurr);
                if (nFind == -1)
                {
                    cvCurr = new ColumnView(this, colCurr);
                    _lstEntries.Insert(nSync, cvCurr);
                    OnColumnViewChanged(ColumnViewChangeType.Added, nSync);
                }
                else if (nFind != nSync)
                {
                    cvCurr = this[nFind];
                    OnColumnViewChanged(ColumnViewChangeType.Removing, nFind);
                    _lstEntries.RemoveAt(nFind);

                    // The entry is taken out before its update and put back at the source index,
                    // raising Removing and then Added.
                    if ((cvCurr.CheckVisible(bMakeVisible)) || (cvCurr.HasSourceChanged(colCurr)))
                    {
                        cvCurr.UpdateColumn(colCurr);
                    }

                    _lstEntries.Insert(nSync, cvCurr);
                    OnColumnViewChanged(ColumnViewChangeType.Added, nSync);
                }
                else
                {
                    cvCurr = this[nFind];
                    if ((cvCurr.CheckVisible(bMakeVisible)) || (cvCurr.HasSourceChanged(colCurr)))
                    {
                        cvCurr.UpdateColumn(colCurr);
                        OnColumnViewChanged(ColumnViewChangeType.Changed, nSync);
                    }
                }
            }
            // Entries now match the source order, but hidden entries would still make
            // SourceDifferent true, so the cache is cleared to be recomputed on the next read.
            _bSourceDifferent = null;
        }

        /// <summary>
        /// Brings the entries in line with the source while keeping the user's order: no existing
        /// entry is moved, and a new column goes right after the view position of the last matched
        /// source column (nViewIter). Trace with view [C,A,B] and source [A,X,B,C]: A is found at
        /// 1, setting nViewIter to 2; X is inserted at 2; B is found at 3; C is found at 0. The
        /// result is [C,A,X,B]. Visibility is not forced here.
        /// </summary>
        public void SyncChanges()
        {
            int nFind;
            int nViewIter = 0;

            ColumnView cvCurr;
            Column colCurr;

            for (int nRemove = _lstEntries.Count - 1; nRemove >= 0; nRemove--)
            {
                cvCurr = this[nRemove];
                if (!(_ccSource.Contains(cvCurr.Column)))
                {
                    OnColumnViewChanged(ColumnViewChangeType.Removing, nRemove);
                    _lstEntries.RemoveAt(nRemove);
                }
            }
            for (int nSync = 0; nSync < (_ccSource.Count); nSync++)
            {
                colCurr = _ccSource[nSync];
                nFind = FindByValue(_ccSource[nSync]);
                if (nFind == -1)
                {
                    cvCurr = new ColumnView(this, (_ccSource[nSync]));
                    _lstEntries.Insert(nViewIter, cvCurr);
                    OnColumnViewChanged(ColumnViewChangeType.Added, nViewIter);
                    nViewIter++;
                }
                else
                {
                    cvCurr = this[nFind];
                    if (cvCurr.HasSourceChanged(colCurr))
                    {
                        cvCurr.UpdateColumn(colCurr);
                        // The event reports nFind, where the changed entry sits in this view,
                        // which differs from the source index nSync once the view is reordered.
                        OnColumnViewChanged(ColumnViewChangeType.Changed, nFind);
                    }
                    // A new column that follows a matched one in the source lands just after that
                    // one in the view, wherever it now sits.
                    nViewIter = nFind + 1;
                }
            }
        }

        /// <summary>
        /// Searches backwards from nStart inclusive; a start below zero returns -1 at once.
        /// </summary>
        public int PreviousVisible(int nStart)
        {
            for (int nSearch = nStart; nSearch >= 0; nSearch--)
            {
                if (this[nSearch].Visible) return (nSearch);
            }
            return (-1);
        }

        /// <summary>
        /// Searches forwards from nStart inclusive and returns -1 when no visible entry follows.
        /// </summary>
        public int NextVisible(int nStart)
        {
            for (int nSearch = nStart; nSearch < _lstEntries.Count; nSearch++)
            {
                if (this[nSearch].Visible) return (nSearch);
            }
            return (-1);
        }

        public bool Contains(Column value)
        {
            return (FindByValue(value) != -1);
        }

        public int IndexOf(Column value)
        {
            return (FindByValue(value));
        }

        public int IndexOf(string strName)
        {
            return (FindByName(strName));
        }

        /// <summary>
        /// Equal when both lists have the same length and, position by position, the columns
        /// compare equal by CompareTo and have the same Visible state, so order matters.
        /// </summary>
        public override bool Equals(object obj)
        {
            ColumnViewCollection cvcTest = obj as ColumnViewCollection;
            if (cvcTest != null)
            {
                if (Count == cvcTest.Count)
                {
                    for (int nComp = 0; nComp < Count; nComp++)
                    {
                        if (this[nComp].Column.CompareTo(cvcTest[nComp].Column) != 0) return (false);
                        if (this[nComp].Visible != cvcTest[nComp].Visible) return (false);
                    }
                }
                else return (false);
            }
            else return (false);

            return (true);
        }

        /// <summary>
        /// XOR of the column hashes, so the result does not depend on order and is 0 for an empty
        /// list.
        /// </summary>
        public override int GetHashCode()
        {
            int intHash = 0;
            for (int nHash = 0; nHash < Count; nHash++)
            {
                intHash ^= this[nHash].Column.GetHashCode();
            }
            return (intHash);
        }

        #endregion

        #region OnChanged Events

        /// <summary>
        /// Clears the SourceDifferent cache first, so listeners that read it get a fresh answer.
        /// </summary>
        protected internal virtual void OnColumnViewChanged(ColumnViewChangeType lctChange, int nIndex)
        {
            _bSourceDifferent = null;
            _intChangeCount++;
            if (_evtColumnViewChanged != null) _evtColumnViewChanged(this, new ColumnViewChangedEventArgs(lctChange, nIndex));
        }

        #endregion

        #region Events

        public event ColumnViewChangedEventHandler ColumnViewChanged
        {
            add => _evtColumnViewChanged += (value);
            remove => _evtColumnViewChanged -= (value);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Empties the list without raising events or clearing the SourceDifferent cache.
        /// </summary>
        internal void _Clear()
        {
            _lstEntries.Clear();
        }

        /// <summary>
        /// Binds a new source and empties the list without events; entries reappear only on the
        /// next SyncAll or SyncChanges.
        /// </summary>
        internal void _UpdateSource(ColumnCollection ccColumns)
        {
            _ccSource = ccColumns;
            _lstEntries.Clear();
        }

        /// <summary>
        /// Moves an entry to an absolute index within [0, Count), raising Removing and then Added.
        /// It returns false when the target is out of range or equals the current index, and in
        /// that case only clears the SourceDifferent cache.
        /// </summary>
        internal bool _MoveItemTo(ColumnView cvMove, int nNewPos)
        {
            int nCurrPos = _lstEntries.IndexOf(cvMove);
            if ((nCurrPos != nNewPos) &&
                (nNewPos >= 0) && (nNewPos < _lstEntries.Count))
            {
                OnColumnViewChanged(ColumnViewChangeType.Removing, nCurrPos);
                _lstEntries.RemoveAt(nCurrPos);
                _lstEntries.Insert(nNewPos, cvMove);
                OnColumnViewChanged(ColumnViewChangeType.Added, nNewPos);
                return (true);
            }
            _bSourceDifferent = null;
            return (false);
        }

        /// <summary>
        /// Moves by a relative amount. Example with three entries: an entry at 2 moved by -1 goes
        /// to 1, but moved by +1 the target 3 is out of range, so nothing moves and false is
        /// returned. It also returns false when the entry is not in the list.
        /// </summary>
        internal bool _MoveItem(ColumnView cvMove, int nAmount)
        {
            int nCurrPos = _lstEntries.IndexOf(cvMove);
            if (nCurrPos != -1)
            {
                int nNewPos = nCurrPos + nAmount;
                if (nNewPos >= 0 && nNewPos < _lstEntries.Count)
                {
                    OnColumnViewChanged(ColumnViewChangeType.Removing, nCurrPos);
                    _lstEntries.RemoveAt(nCurrPos);
                    _lstEntries.Insert(nNewPos, cvMove);
                    OnColumnViewChanged(ColumnViewChangeType.Added, nNewPos);
                    return (true);
                }
            }
            _bSourceDifferent = null;
            return (false);
        }

        /// <summary>
        /// Computes the target index _MoveItem would use without moving anything; -1 when the entry
        /// is missing or the target is out of range.
        /// </summary>
        internal int _Get_MoveItemPos(ColumnView cvMove, int nAmount)
        {
            int nCurrPos = _lstEntries.IndexOf(cvMove);
            if (nCurrPos != -1)
            {
                int nNewPos = nCurrPos + nAmount;
                if (nNewPos >= 0 && nNewPos < _lstEntries.Count)
                {
                    return (nNewPos);
                }
            }
            return (-1);
        }

        /// <summary>
        /// Widths are delegated to ColumnWidths, so they live outside the entries.
        /// </summary>
        internal bool _SetWidth(Column colUpdate, int intWidth)
        {
            if (_columnWidths != null) return (_columnWidths.SetWidth(colUpdate, intWidth));
            else return (false);
        }

        internal int? _GetWidth(Column colUpdate)
        {
            if (_columnWidths != null) return (_columnWidths.GetWidth(colUpdate));
            else return (null);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Linear search by Column.ID returning the first match or -1; Contains, IndexOf(Column)
        /// and both sync methods rely on it.
        /// </summary>
        private int FindByValue(Column colFind)
        {
            for (int nIter = 0; nIter < (_lstEntries.Count); nIter++)
            {
                if (this[nIter].Column.ID == (colFind.ID))
                {
                    return (nIter);
                }
            }
            return (-1);
        }

        private int FindByName(string strName)
        {
            for (int nIter = 0; nIter < (_lstEntries.Count); nIter++)
            {
                if (string.Compare(strName, this[nIter].Column.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (nIter);
                }
            }
            return (-1);
        }

        #endregion
    }
}
