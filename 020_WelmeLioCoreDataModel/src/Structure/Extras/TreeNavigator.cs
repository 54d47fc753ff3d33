/*
 * Walks a stored tree like a file-system path, keeping the items from the top down to the current
 * location on a stack (_lstPath). String paths are split on either directory separator, cleaned
 * one component at a time, and resolved child by child through the storage. Missing items are
 * created through the supplied factory when asked. A root marker pins the bottom entries of the
 * stack, so Exit, Clear, absolute moves and failed walks never go above it. While the stack is
 * empty, the given root item stands in as the location.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Data.Model.Structure.Extras
{
    public class TreeNavigator<TID, TItem> where TItem : ITreeItem<TID>, Core.Collections.Interfaces.INamedItem
    {
        #region *Object
        private readonly ITreeStorage<TID, TItem> _treeStorage;
        private readonly TItem _tRootItem;
        /// <summary>
        /// Called with this navigator and the cleaned name to build a missing item; the navigator
        /// then adds that item to storage under the parent.
        /// </summary>
        private readonly Func<TreeNavigator<TID, TItem>, string, TItem> _funcCreateItem;
        private readonly Func<string, string> _funcCleanPath;
        private readonly List<TItem> _lstPath = new List<TItem>();
        /// <summary>
        /// Number of bottom stack entries that are pinned; 0 means there is no root path.
        /// </summary>
        private readonly int _intRootMarker;
        /// <summary>
        /// Both of the platform's separators are used for trimming and for splitting paths.
        /// </summary>
        private readonly char[] _acPath = new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar };

        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem) : this(treeStorage, tRootItem, funcCreateItem, null)
        { }
        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem, Func<string, string> funcCleanPath)
        {
            _treeStorage = treeStorage;
            _tRootItem = tRootItem;
            _funcCreateItem = funcCreateItem;
            _funcCleanPath = funcCleanPath;
            _intRootMarker = 0;
        }
        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, string strRootPath, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem) : this(treeStorage, tRootItem, strRootPath, funcCreateItem, null)
        { }
        public TreeNavigator(ITreeStorage<TID, TItem> treeStorage, TItem tRootItem, string strRootPath, Func<TreeNavigator<TID, TItem>, string, TItem> funcCreateItem, Func<string, string> funcCleanPath)
        {
            _treeStorage = treeStorage;
            _tRootItem = tRootItem;
            _funcCreateItem = funcCreateItem;
            _funcCleanPath = funcCleanPath;

            // The root path is walked without creating items. Only if every component exists do
            // those entries become the pinned root; otherwise the stack is left empty and the
            // marker stays 0.
            if (_MoveTo(default(TItem), strRootPath.Trim(_acPath), false, out bool bItemCreated))
            {
                _intRootMarker = _lstPath.Count;
            }
        }
        private TreeNavigator(TreeNavigator<TID, TItem> tnCopy)
        {
            _treeStorage = tnCopy._treeStorage;
            _tRootItem = tnCopy._tRootItem;
            _funcCreateItem = tnCopy._funcCreateItem;
            _funcCleanPath = tnCopy._funcCleanPath;
            _lstPath = new List<TItem>(tnCopy._lstPath);
            // A clone pins its whole copied stack, so it cannot Exit or move above the original's
            // current location.
            _intRootMarker = _lstPath.Count;
        }

        protected internal ITreeStorage<TID, TItem> TreeStorage => _treeStorage;
        public TItem Location => _LastItem();
        public int Depth => _lstPath.Count;

        /// <summary>
        /// Absolute walk from the root marker that creates missing components. Example without a
        /// root path: MoveTo("/a/b/") trims to "a/b", walks a and then b, and leaves the stack [a,
        /// b] with Location b.
        /// </summary>
        public TItem MoveTo(string strPath)
        {
            return MoveTo(strPath, true);
        }
        public TItem MoveTo(string strPath, bool bCreate)
        {
            if (_MoveTo(default(TItem), strPath.Trim(_acPath), bCreate, out bool bItemCreated))
            {
                return _LastItem();
            }
            return default(TItem);
        }
        public TItem MoveTo(string strPath, bool bCreate, out bool folderCreated)
        {
            if (_MoveTo(default(TItem), strPath.Trim(_acPath), bCreate, out folderCreated))
            {
                return _LastItem();
            }
            return default(TItem);
        }
        /// <summary>
        /// Relative walk from the current location that always creates missing components. Example:
        /// with stack [a, b], Enter("c") gives [a, b, c].
        /// </summary>
        public TItem Enter(string strPath)
        {
            if (_MoveTo(_LastItem(), strPath.Trim(_acPath), true, out bool bItemCreated))
            {
                return _LastItem();
            }
            return default(TItem);
        }
        public TItem Enter(string strPath, out bool folderCreated)
        {
            if (_MoveTo(_LastItem(), strPath.Trim(_acPath), true, out folderCreated))
            {
                return _LastItem();
            }
            return default(TItem);
        }
        public TItem Exit()
        {
            // Pops one entry unless only pinned entries remain, then returns the new location.
            // Example: with marker 1 and stack [r, a], the first Exit leaves [r] and a second
            // leaves it unchanged.
            int intTOS = _lstPath.Count;
            if (_lstPath.Count > _intRootMarker) // Out of bounds is safety
            {
                --intTOS;
                _lstPath.RemoveAt(intTOS);
            }
            return _LastItem();
        }
        public TItem Peek(string folderName)
        {
            // Looks up one child of the current location by name without moving; returns default
            // when the location is null.
            return (Location == null) ? default(TItem) : _treeStorage.GetChild(Location.ID, folderName);
        }
        public bool Contains(TItem tItem)
        {
            // Matches by ID rather than by item equality; tItem must not be null.
            return _lstPath.Any(item => object.Equals(item.ID, tItem.ID));
        }
        public void Clear()
        {
            _SyncListToAnchor(default(TItem));
        }
        public string MakePath()
        {
            // Joins the names of all stack entries, pinned ones included, with
            // Path.AltDirectorySeparatorChar. An empty stack gives an empty string.
            StringBuilder sbPath = new StringBuilder();

            foreach (TItem item in _lstPath)
            {
                if (sbPath.Length > 0)
                {
                    sbPath.Append(Path.AltDirectorySeparatorChar);
                }
                sbPath.Append(item.Name);
            }
            return sbPath.ToString();
        }
        public TItem MoveTo(TID itemID)
        {
            // Moves to an item by ID using the path the storage returns for it. Without a root
            // marker, the stack is simply replaced by that path.
            List<TItem> lstItemPath = new List<TItem>(_treeStorage.FetchPath(itemID));

            if (_intRootMarker == 0)
            {
                _lstPath.Clear();
                _lstPath.AddRange(lstItemPath);
            }
            else
            {
                // With a root marker, only paths that pass through the last anchored entry are
                // accepted. The part up to and including it is dropped, as it is already on the
                // stack. If the target lies outside the root, the stack is left unchanged.
                int intRootIndex = lstItemPath.IndexOf(_lstPath[_intRootMarker - 1]);
                if (intRootIndex != -1)
                {
                    // Example: stack [r] with marker 1 and a fetched path [x, r, a, b]. r is at
                    // index 1, so [x, r] is dropped and the stack becomes [r, a, b]. IndexOf uses
                    // TItem equality, not ID.
                    _lstPath.RemoveRange(_intRootMarker, _lstPath.Count - _intRootMarker);
                    lstItemPath.RemoveRange(0, intRootIndex + 1);
                    _lstPath.AddRange(lstItemPath);
                }
            }
            return _LastItem();
        }
        public TreeNavigator<TID, TItem> Clone()
        {
            return new TreeNavigator<TID, TItem>(this);
        }
        /// <summary>
        /// First pops the stack back to the anchor, or to the root marker when the anchor is not on
        /// it, then resolves each component under the previous one. An empty path succeeds without
        /// moving any further. The walk runs inside one large update on storage.
        /// </summary>
        private bool _MoveTo(TItem itemAnchor, string strFullPath, bool bCreate, out bool folderCreated)
        {
            // With default(TItem) as the anchor, this pops down to the root marker, which makes
            // the walk absolute; with the current top item as the anchor, nothing is popped.
            _SyncListToAnchor(itemAnchor);
            folderCreated = false;

            if (string.IsNullOrEmpty(strFullPath))
            {
                return true;
            }

            TItem tParent = _LastItem();

            using (_treeStorage.EnterLargeUpdate())
            {
                foreach (string strComponent in strFullPath.Split(_acPath))
                {
                    // Each component is cleaned on its own; one that is empty before or after
                    // cleaning, as in "a//b", is skipped.
                    string strCleanComponent = _CleanPath(strComponent);

                    if (string.IsNullOrEmpty(strCleanComponent))
                    {
                        continue;
                    }

                    // Find child
                    TItem tFound = _treeStorage.GetChild(tParent.ID, strCleanComponent);

                    if (tFound == null)
                    {
                        if (bCreate)
                        {
                            tFound = _funcCreateItem(this, strCleanComponent);
                            _treeStorage.AddItem(tParent.ID, tFound);
                            folderCreated = true;
                        }
                        else
                        {
                            // A missing component on a non-creating walk unwinds the stack to the
                            // root marker, keeping the root-path entries, and returns false.
                            _lstPath.RemoveRange(_intRootMarker, _lstPath.Count - _intRootMarker);
                            return false;
                        }
                    }
                    // Found or created items are pushed in order, so the stack mirrors the walked
                    // path.
                    _lstPath.Add(tFound);
                    tParent = tFound;
                }
            }
            return true;
        }
        private TItem _LastItem()
        {
            return (_lstPath.Count > 0) ? _lstPath[_lstPath.Count - 1] : _tRootItem;
        }
        /// <summary>
        /// Pops from the top until the anchor is on top or only pinned entries remain.
        /// </summary>
        private void _SyncListToAnchor(TItem itemAnchor)
        {
            while (_lstPath.Count > _intRootMarker)
            {
                int tos = _lstPath.Count - 1;
                if (object.Equals(_lstPath[tos], itemAnchor))
                {
                    break;
                }
                _lstPath.RemoveAt(tos);
            }
        }
        private string _CleanPath(string dirtyPath)
        {
            return (_funcCleanPath == null) ? dirtyPath : _funcCleanPath(dirtyPath);
        }
        #endregion
    }
}
