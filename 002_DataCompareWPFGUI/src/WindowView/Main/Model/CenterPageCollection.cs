/*
 * Keeps the ordered list of pages shown in the center area and reports each change through
 * CollectionChanged and a running change counter. Adding or inserting a page first removes every
 * page that is not an IPageCompare. Every public or internal removal method ends in _CheckStart,
 * which refills an empty list with a page from the start-page factory. The _checkingStart flag
 * stops these two steps from re-entering each other. Removed pages are disposed unless they are
 * taken out with Detach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Common;

namespace DataCompare.WPFGUI.WindowView.Main.Model
{
    public class CenterPageCollection : NotificationObject,
        INotifyCollectionChanged, IReadOnlyList<IPage>
    {
        private readonly List<IPage> _lstItems;
        private readonly bool _lockStart;
        private readonly Func<IPage> _createStartPage;

        /// <summary>
        /// Set while _RemoveStart or _CheckStart runs, and each returns early when it finds it set.
        /// This keeps the removals inside _RemoveStart from adding a new start page.
        /// </summary>
        private bool _checkingStart;

        /// <summary>
        /// The list starts empty; a start page is created only when a removal method leaves the
        /// list empty.
        /// </summary>
        public CenterPageCollection(Func<IPage> createStartPage)
        {
            _lstItems = new List<IPage>();
            _createStartPage = createStartPage;
        }

        private int _intChangeCount;

        public int Count => _lstItems.Count;

        /// <summary>
        /// Incremented by every OnCollectionChanged call, whether or not anyone is subscribed, so
        /// it counts adds, removals and moves.
        /// </summary>
        public int ChangeCount => _intChangeCount;

        public IPage this[int index] => _lstItems[index];

        public IEnumerator<IPage> GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        /// <summary>
        /// Trace with only a start page: _RemoveStart sets the flag, and RemoveAll removes and
        /// disposes the start page. RemoveAll's own _CheckStart returns early, leaving the list
        /// empty, and the new page lands at index 0. Without the flag a fresh start page would be
        /// added back beside it.
        /// </summary>
        public int Add(IPage documentPage)
        {
            _RemoveStart();
            var intIndex = _Add(documentPage);

            RaisePropertyChanged("Count");

            return intIndex;
        }

        /// <summary>
        /// Returns the requested index unchanged. Non-compare pages are removed first, so the index
        /// must be valid for the list after that removal.
        /// </summary>
        public int Insert(int index, IPage documentPage)
        {
            _RemoveStart();
            _Insert(index, documentPage);
            RaisePropertyChanged("Count");
            return index;
        }

        /// <summary>
        /// A matching page is found with the list's default equality and is disposed after its
        /// Remove event.
        /// </summary>
        public bool Remove(IPage documentPage)
        {
            var fileIndex = _lstItems.IndexOf(documentPage);

            if (fileIndex != -1)
            {
                _RemoveAt(fileIndex);
                _CheckStart();
                RaisePropertyChanged("Count");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The index is not checked here; an index outside the list throws from the list.
        /// </summary>
        internal void RemoveAt(int index)
        {
            _RemoveAt(index);
            _CheckStart();

            RaisePropertyChanged("Count");
        }

        internal void RemoveAll(Func<IPage, bool> funcFilter)
        {
            // j advances only when the item stays, because a removal shifts the next item into
            // slot j. With [A,B,C] where A and B match, A and then B are removed at index 0 and C
            // is kept.
            for (var j = 0; j < _lstItems.Count;)
            {
                var item = _lstItems[j];
                if (funcFilter(item))
                {
                    _RemoveAt(j);
                }
                else
                {
                    j++;
                }
            }

            // Runs even when nothing matched, so Count is always raised and an empty list always
            // gets a start page.
            _CheckStart();
            RaisePropertyChanged("Count");
        }

        internal void RemoveAll<TPage>(Func<TPage, bool> funcFilter)
            where TPage : class, IPage
        {
            for (var j = 0; j < _lstItems.Count;)
            {
                // Pages that are not TPage are always kept.
                if (_lstItems[j] is TPage page && funcFilter(page))
                {
                    _RemoveAt(j);
                }
                else
                {
                    j++;
                }
            }

            _CheckStart();
            RaisePropertyChanged("Count");
        }

        /// <summary>
        /// indexTo is the position after the item is taken out, so moving index 0 to 2 in [A,B,C]
        /// gives [B,C,A]. Count is not raised because it does not change.
        /// </summary>
        public int MovePage(int indexFrom, int indexTo)
        {
            return _Move(indexFrom, indexTo);
        }

        /// <summary>
        /// Unlike Remove, the page is not disposed and stays usable by the caller.
        /// </summary>
        public bool Detach(IPage documentPage)
        {
            var fileIndex = _lstItems.IndexOf(documentPage);

            if (fileIndex != -1)
            {
                _RemoveAt(fileIndex, false);
                _CheckStart();
                RaisePropertyChanged("Count");
                return true;
            }

            return false;
        }

        public IPageCompare FindFile(string fileName)
        {
            // Find passes the predicate null for pages that are not IPageCompare, hence the null
            // check.
            return Find((IPageCompare item) => item != null && item.Document_IsOpen(fileName));
        }

        public int FindFileIndex(string fileName)
        {
            return FindIndex((IPageCompare item) => item != null && item.Document_IsOpen(fileName));
        }

        public int FindFilesIndex(string fileLeft, string fileRight)
        {
            // Both file names must be open in the same compare page.
            return FindIndex((IPageCompare item) =>
            item != null && item.Document_IsOpen(fileLeft) && item.Document_IsOpen(fileRight));
        }

        public bool ContainsFile(string fileName)
        {
            var index = FindIndex((IPageCompare item) => item != null && item.Document_IsOpen(fileName));
            return index != -1;
        }

        public TPage Find<TPage>(Predicate<TPage> predCondition)
            where TPage : class, IPage
        {
            // The predicate must accept null, because item as TPage is null for other page types.
            // The result is null when nothing matches.
            return _lstItems.Find(item => predCondition(item as TPage)) as TPage;
        }

        public int FindIndex<TPage>(Predicate<TPage> predCondition)
            where TPage : class, IPage
        {
            return _lstItems.FindIndex(item => predCondition(item as TPage));
        }

        public int IndexOf(IPage item)
        {
            if (item == null) return -1;

            return _lstItems.IndexOf(item);
        }

        public IEnumerable<TPage> Iterate<TPage>()
            where TPage : class, IPage
        {
            // Walks the list by index and yields lazily, so each step sees the list as it is at
            // that moment.
            for (var i = 0; i < _lstItems.Count; i++)
            {
                if (_lstItems[i] is TPage page)
                {
                    yield return page;
                }
            }
        }

        #region INotifyCollectionChanged Members

        /// <summary>
        /// Backing field for the explicit add and remove accessors of CollectionChanged.
        /// </summary>
        private event NotifyCollectionChangedEventHandler _collectionChanged;

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _collectionChanged += value;
            remove => _collectionChanged -= value;
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
        {
            _intChangeCount++;

            if (_collectionChanged != null)
            {
                var args = new NotifyCollectionChangedEventArgs(changeAction);
                _collectionChanged(this, args);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction,
            IPage value, int intIndex)
        {
            _intChangeCount++;

            if (_collectionChanged != null)
            {
                var args = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
                _collectionChanged(this, args);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction,
            IPage value, int intIndex, int intOldIndex)
        {
            _intChangeCount++;

            if (_collectionChanged != null)
            {
                var args = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, intOldIndex);
                _collectionChanged(this, args);
            }
        }

        #endregion

        #region Help Methods

        protected int _Add(IPage value)
        {
            var intIndex = _lstItems.Count;
            _lstItems.Add(value);

            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intIndex);
            return intIndex;
        }

        protected int _Insert(int index, IPage value)
        {
            _lstItems.Insert(index, value);

            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, index);
            return index;
        }

        /// <summary>
        /// The Remove event is raised before the page is disposed, so handlers still see an
        /// undisposed page. dispose is false only when called from Detach.
        /// </summary>
        protected void _RemoveAt(int intIndex, bool dispose = true)
        {
            var oldValue = _lstItems[intIndex];

            _lstItems.RemoveAt(intIndex);

            OnCollectionChanged(NotifyCollectionChangedAction.Remove, oldValue, intIndex);

            if (oldValue != null && dispose)
            {
                oldValue.Dispose();
            }
        }

        public int _Move(int indexFrom, int indexTo)
        {
            if (indexFrom == indexTo) return indexTo;

            // A move is a remove followed by an insert of the same item, reported as one Move
            // event carrying both indices.
            var item = _lstItems[indexFrom];
            _lstItems.RemoveAt(indexFrom);
            _lstItems.Insert(indexTo, item);
            OnCollectionChanged(NotifyCollectionChangedAction.Move, item, indexTo, indexFrom);

            return indexTo;
        }

        private void _RemoveStart()
        {
            if (_checkingStart)
            {
                return;
            }
            if (_lockStart)
            {
                return;
            }
            _checkingStart = true;
            // Removes every page that is not an IPageCompare, not just the start page.
            RemoveAll((IPage page) => !(page is IPageCompare));
            _checkingStart = false;
        }

        private void _CheckStart()
        {
            if (_checkingStart)
            {
                return;
            }
            _checkingStart = true;
            // Only an empty list gets a start page; a list left holding only non-compare pages
            // stays as it is.
            if (_lstItems.Count == 0)
            {
                _Add(_createStartPage());
            }
            _checkingStart = false;
        }

        #endregion
    }
}
