/*
 * Tracks a position in a tree as a list of items from the top down to the current one, moved by
 * text path, by item ID or one level up, against an ITreeStorage. Path moves hand the trimmed path
 * and a starting item to _MoveTo and return the new location only when it succeeds. An optional
 * root path fixes an anchored depth below which Exit and Clear never remove entries. When the list
 * is empty, the root item given to the constructor stands as the location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.Data.Model.Common
{
    public partial class TreeNavigator<TID, TItem>
        where TItem : ITreeItem<TID>, INamedItem
    {
        private readonly ITreeStorage<TID, TItem> _treeStorage;
        private readonly TItem _tRootItem;
        private readonly Func<TreeNavigator<TID, TItem>, string, TItem> _funcCreateItem;
        private readonly Func<string, string> _funcCleanPath;
        /// <summary>
        /// Number of leading path entries that are anchored; zero means nothing is anchored.
        /// </summary>
        private readonly int _intRootMarker;

        #region Construction



        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem)
            : this(treeStorage, tRootItem, funcCreateItem, null)
        { }

        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem, Func<string, string>? funcCleanPath)
        {
            _treeStorage = treeStorage;
            _tRootItem = tRootItem;
            _funcCreateItem = funcCreateItem;
            _funcCleanPath = funcCleanPath;
            _intRootMarker = 0;
        }

        /// <summary>
        /// Current path, top entry first; its last entry is the current location.
        /// </summary>
        readonly List<TItem> _lstPath = [];
        /// <summary>
        /// Characters trimmed from both ends of every incoming path, so "/a/b/" becomes "a/b";
        /// where both separators are the same character, this holds it twice.
        /// </summary>
        readonly char[] _acPath = [Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar];

        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, string strRootPath, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem)
            : this(treeStorage, tRootItem, strRootPath, funcCreateItem, null)
        { }

        /// <summary>
        /// Moves to the root path with bCreate false and, only if _MoveTo succeeds, anchors the
        /// resulting depth; otherwise the marker stays zero and nothing is anchored.
        /// </summary>
        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, string strRootPath, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem, Func<string, string>? funcCleanPath)
        {
            _treeStorage = treeStorage;
            _tRootItem = tRootItem;
            _funcCreateItem = funcCreateItem;
            _funcCleanPath = funcCleanPath;

            bool folderCreated;
            if (_MoveTo(default!, strRootPath.Trim(_acPath), false, out folderCreated))
            {
                _intRootMarker = _lstPath.Count;
            }
        }

        /// <summary>
        /// The anchor is set to the copied path's full depth, so the clone can move down from the
        /// copied location but Exit cannot take it above it.
        /// </summary>
        private TreeNavigator(TreeNavigator<TID, TItem> tnCopy)
        {
            _treeStorage = tnCopy._treeStorage;
            _tRootItem = tnCopy._tRootItem;
            _funcCreateItem = tnCopy._funcCreateItem;
            _funcCleanPath = tnCopy._funcCleanPath;

            _lstPath = new List<TItem>(tnCopy._lstPath);
            _intRootMarker = _lstPath.Count;
        }

        #endregion
        #region Public properties
        protected internal ITreeStorage<TID, TItem> TreeStorage => _treeStorage;

        public TItem? Location => _LastItem();

        public int Depth => _lstPath.Count;

        #endregion
        #region MoveTo

        public TItem? MoveTo(string strPath)
        {
            return MoveTo(strPath, true);
        }

        /// <summary>
        /// Passes default as the starting item, unlike Enter, and returns default when _MoveTo
        /// reports failure; the created flag is discarded.
        /// </summary>
        public TItem? MoveTo(string strPath, bool bCreate)
        {
            bool folderCreated;
            if (_MoveTo(default!, strPath.Trim(_acPath), bCreate, out folderCreated))
            {
                return _LastItem();
            }
            return default;
        }

        public TItem? MoveTo(string strPath, bool bCreate, out bool folderCreated)
        {
            if (_MoveTo(default!, strPath.Trim(_acPath), bCreate, out folderCreated))
            {
                return _LastItem();
            }
            return default;
        }

        public TItem? Enter(string strPath)
        {
            bool folderCreated;
            // Starts from the current location rather than default and always passes true for
            // bCreate.
            if (_MoveTo(_LastItem(), strPath.Trim(_acPath), true, out folderCreated))
            {
                return _LastItem();
            }
            return default;
        }

        public TItem? Enter(string strPath, out bool folderCreated)
        {
            if (_MoveTo(_LastItem(), strPath.Trim(_acPath), true, out folderCreated))
            {
                return _LastItem();
            }
            return default;
        }

        /// <summary>
        /// With anchor 1 and path [A, B], Exit leaves [A] and returns A; a second Exit leaves [A]
        /// and again returns A.
        /// </summary>
        public TItem? Exit()
        {
            int i = _lstPath.Count;
            if (_lstPath.Count > _intRootMarker)
            {
                i--;
                _lstPath.RemoveAt(i);
            }
            return _LastItem();
        }

        public bool Contains(TItem tItem)
        {
            // Checks only the path list, so the root item given to the constructor matches only if
            // it also appears in the list.
            return _lstPath.Any(i => object.Equals(i, tItem));
        }

        public void Clear()
        {
            // Passes default as the anchor, so entries above the anchored depth are popped unless
            // one equals default; anchored entries stay.
            _SyncListToAnchor(default!);
        }

        public string MakePath()
        {
            // Joins every entry's Name, anchored ones included, with '/', so names "x" and "y"
            // give "x/y" and an empty path gives an empty string.
            StringBuilder sbPath = new StringBuilder();
            foreach (var location in _lstPath)
            {
                if (sbPath.Length > 0) sbPath.Append(Path.AltDirectorySeparatorChar);
                sbPath.Append(location.Name);
            }
            return sbPath.ToString();
        }

        public TItem? MoveTo(TID itemID)
        {
            // The stored path is copied into a list first, since the anchored branch searches and
            // trims it.
            List<TItem> lstLocationPath = new List<TItem>(_treeStorage.FetchPath(itemID));
            if (_intRootMarker == 0)
            {
                _lstPath.Clear();
                _lstPath.AddRange(lstLocationPath);
            }
            else
            {
                // When anchored, the target is kept only if its stored path passes through the
                // last anchored entry. Otherwise the navigator stays where it was.
                int anchor = lstLocationPath.IndexOf(_lstPath[_intRootMarker - 1]);
                // Example: anchor 2 and path [R, S, T] with stored path [R, S, U, V] finds S at
                // index 1, cuts the path to [R, S] and appends [U, V], giving [R, S, U, V].
                if (anchor != -1)
                {
                    _lstPath.RemoveRange(_intRootMarker, (_lstPath.Count - _intRootMarker));
                    // Entries up to and including the anchored entry are dropped, since it is
                    // already in the path.
                    lstLocationPath.RemoveRange(0, anchor + 1);
                    _lstPath.AddRange(lstLocationPath);
                }
            }
            return _LastItem();
        }

        public TreeNavigator<TID, TItem> Clone()
        {
            return new TreeNavigator<TID, TItem>(this);
        }

        #endregion
        #region Private methods

        private TItem? _LastItem()
        {
            if (_lstPath.Count > 0)
            {
                return _lstPath[_lstPath.Count - 1];
            }
            return _tRootItem;
        }

        /// <summary>
        /// Pops from the end while above the anchored depth, stopping early at the first entry
        /// equal to itemAnchor, which is kept.
        /// </summary>
        private void _SyncListToAnchor(TItem itemAnchor)
        {
            while (_lstPath.Count > _intRootMarker)
            {
                int i = _lstPath.Count - 1;
                if (object.Equals(_lstPath[i], itemAnchor))
                {
                    break;
                }
                _lstPath.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns the input unchanged when no cleaning function was supplied.
        /// </summary>
        private string _CleanPath(string dirtyPath)
        {
            if (_funcCleanPath == null)
            {
                return dirtyPath;
            }
            return _funcCleanPath.Invoke(dirtyPath);
        }
        #endregion
    }
}
