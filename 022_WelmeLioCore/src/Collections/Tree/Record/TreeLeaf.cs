/*
 * A node of a named tree that may wrap an item; a root node has a name but no item. Each leaf
 * knows its parent only through the collection that owns it, whose Owner is the parent leaf, and
 * it builds its own child collection on first access. Paths are built by walking up through
 * parents and joined with the alternate separator. GotoPath and EnsurePath split on either
 * separator and step down through Children. Property changes on a wrapped item are forwarded to
 * the owning collection until _Unlink detaches the leaf.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Tree.Record.Extra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;


namespace WelmeLio.Core.Collections.Tree.Record
{
    public class TreeLeaf<TID, TItem> : ITreeNode<TreeLeaf<TID, TItem>>
        where TItem : Interface.ITreeItem<TID>
    {
        protected TreeLeaf(TreeLeafCollection<TID, TItem> flcOwner, string strRootName)
        {
            _tlcOwner = flcOwner;
            _itemWrap = default(TItem);
            _strName = strRootName;
        }


        /// <summary>
        /// Takes its name from the item and subscribes to the item's PropertyChanged, which _Unlink
        /// later removes.
        /// </summary>
        internal TreeLeaf(TreeLeafCollection<TID, TItem> flcOwner, TItem itemWrap)
        {
            _tlcOwner = flcOwner;
            _itemWrap = itemWrap;
            _strName = _itemWrap.Name;
            _HookPropertyChanged(_itemWrap);
        }


        public TID ID
        {
            get
            {
                // A leaf without an item, such as a root or an unlinked leaf, reports the default
                // TID.
                if (!Equals(_itemWrap, default(TItem)))
                {
                    return _itemWrap.ID;
                }
                return default(TID);
            }
        }


        public string Name
        {
            get => _strName;
            internal set => _strName = value;
        }


        public string LeafPath
        {
            get
            {
                return GetPath(true, false);
            }
        }


        public TItem Item
        {
            get
            {
                return _itemWrap;
            }
        }


        public bool HasItem
        {
            get
            {
                return !Equals(_itemWrap, default(TItem));
            }
        }


        public TreeLeaf<TID, TItem> Parent
        {
            get
            {
                // After _Unlink the owner is null, so an unlinked leaf has no parent and path
                // walks stop at it.
                if (_tlcOwner == null) return null;
                return _tlcOwner.Owner;
            }
        }


        // Done this way so that we can defer the loading of Collection passed the internal constructor.
        public TreeLeafCollection<TID, TItem> Children
        {
            get
            {
                if (_tlcChildren == null)
                {
                    _tlcChildren = new TreeLeafCollection<TID, TItem>(this);
                    _tlcChildren._LeafOpening();
                }
                return _tlcChildren;
            }
        }


        IObservableCollectionIndexed<TreeLeaf<TID, TItem>> ITreeNode<TreeLeaf<TID, TItem>>.Children
        {
            get
            {
                return Children;
            }
        }


        /// <summary>
        /// Counts this leaf and each ancestor; for a leaf b under a under root R the depth is 3
        /// with the root and 2 without.
        /// </summary>
        public int GetDepth(bool bIncludeRoot)
        {
            int iDepth = 0;
            TreeLeaf<TID, TItem> tli = this;

            while (tli != null)
            {
                ++iDepth;
                tli = tli.Parent;
            }

            if (!bIncludeRoot)
                {
                    --iDepth;
                }

            return iDepth;
        }


        /// <summary>
        /// Excludes both the leaf and the root, so for leaf b under a under root R the result is
        /// "a".
        /// </summary>
        public string GetPath()
        {
            return GetPath(false, false);
        }


        public string GetPath(bool bIncludeRoot)
        {
            return GetPath(false, bIncludeRoot);
        }


        // Returns the path of the leaf even if there isn't one yet.
        public string GetPath(bool bIncludeLeaf, bool bIncludeRoot)
        {
            StringBuilder sbReverse = new StringBuilder();
            Stack<string> stkSetOrder = new Stack<string>();

            // Starting at the parent leaves this leaf's own name out of the path.
            TreeLeaf<TID, TItem> tli = bIncludeLeaf ? this : Parent;

            while (tli != null)
            {
                stkSetOrder.Push(tli.Name);
                tli = tli.Parent;
            }

            // The root is pushed last, so it sits on top of the stack and one Pop removes it; for
            // b under a under R, GetPath(true, false) yields "a/b" and GetPath(true, true) yields
            // "R/a/b".
            if (!bIncludeRoot)
            {
                if (stkSetOrder.Count > 0)
                {
                    stkSetOrder.Pop();
                }
            }

            while (stkSetOrder.Count > 0)
            {
                if (sbReverse.Length > 0)
                {
                    sbReverse.Append(Path.AltDirectorySeparatorChar);
                }
                sbReverse.Append(stkSetOrder.Pop());
            }

            return sbReverse.ToString();
        }



        /// <summary>
        /// Each segment must match a child through Find, else null is returned; empty segments from
        /// a leading or doubled separator are passed to Find as they are, unlike in EnsurePath,
        /// which skips them.
        /// </summary>
        public TreeLeaf<TID, TItem> GotoPath(string strPath)
        {
            TreeLeaf<TID, TItem> tli = this;

            foreach (string strPart in strPath.Split(s_acPathSplit))
            {
                tli = tli.Children.Find(strPart);
                if (tli == null)
                {
                    return null;
                }
            }
            return tli;
        }


        /// <summary>
        /// Each non-empty segment goes to Children.Add, and the leaf it returns becomes the parent
        /// for the next segment, so "a//b" descends two levels and an empty path returns this leaf.
        /// </summary>
        public TreeLeaf<TID, TItem> EnsurePath(string strPath)
        {
            TreeLeaf<TID, TItem> tli = this;

            foreach (string strPart in strPath.Split(s_acPathSplit))
            {
                if (!String.IsNullOrEmpty(strPart))
                {
                    tli = tli.Children.Add(strPart);
                }
            }
            return tli;
        }


        public IEnumerable<TreeLeaf<TID, TItem>> AllSubItems()
        {
            var treeIterator = new TreeLeafEnumerator<TID, TItem>(this);

            while (treeIterator.MoveNext())
            {
                yield return treeIterator.Current;
            }
        }


        public static bool IsValidName(string strName)
        {
            // Letters a to z in either case and digits 0 to 9 pass; the \z anchor rejects a
            // trailing newline, and the empty string is refused before the regex runs.
            if (strName.Length > 0)
            {
                Regex rx = new Regex("^[0-9a-z]+\\z", RegexOptions.Compiled | RegexOptions.IgnoreCase);

                return rx.IsMatch(strName);
            }
            return false;
        }


        internal void _Unlink()
        {
            // The handler is removed before the item is cleared so the item no longer calls back
            // into this leaf.
            if (!Equals(_itemWrap, default(TItem)))
            {
                _UnHookPropertyChanged(_itemWrap);
                _itemWrap = default(TItem);
            }

            _tlcOwner = null;
        }


        internal TreeRoot<TID, TItem> _GetRootItem()
        {
            TreeLeaf<TID, TItem> tli = this;

            // Climbs until a TreeRoot is found; a chain that ends without one yields null.
            while (tli != null && tli is TreeRoot<TID, TItem> == false)
            {
                 tli = tli.Parent;
            }

            return tli as TreeRoot<TID, TItem>;
        }


        #region Model element Changed handling

        private void _HookPropertyChanged(TItem tModel)
        {
            INotifyPropertyChanged npcItem = tModel as INotifyPropertyChanged;
            if (npcItem != null)
            {
                npcItem.PropertyChanged += new PropertyChangedEventHandler(_itemWrap_PropertyChanged);
            }
        }


        private void _UnHookPropertyChanged(TItem tModel)
        {
            INotifyPropertyChanged npcItem = tModel as INotifyPropertyChanged;
            if (npcItem != null)
            {
                npcItem.PropertyChanged -= new PropertyChangedEventHandler(_itemWrap_PropertyChanged);
            }
        }


        private void _itemWrap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TItem wrapTier = (TItem)sender;

            // The last argument is true only when the changed property is Name, letting the owner
            // tell renames from other changes.
            _tlcOwner._UpdateItem( this, wrapTier, e.PropertyName == nameof(this.Name));
        }

        #endregion


        private TreeLeafCollection<TID, TItem> _tlcOwner;

        private TItem _itemWrap;
        private string _strName;

        private TreeLeafCollection<TID, TItem> _tlcChildren;

        private static readonly char[] s_acPathSplit = new char[]{ Path.DirectorySeparatorChar , Path.AltDirectorySeparatorChar };
    }
}
