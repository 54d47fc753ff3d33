/*
 * Wraps a named model object as one node of a view-model tree that a tree view binds to. Each leaf
 * sits in a sorted BoundTreeLeafCollection owned by its parent leaf, so Parent is read through
 * that collection, and the root is found by walking Parent links up to a BoundTreeRoot. Selection
 * and editing state live on that root, which the IsSelected and IsEditing properties read and set,
 * while IsChecked is stored here and only reported to the root. Children are created on first
 * read, which asks the root's subscribers to fill them, and path methods walk names up or down
 * this structure. Name changes on a model are forwarded to the owning collection so it can
 * reposition the leaf.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using WelmeLio.Core.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModelTree.Events;
using WelmeLio.Core.MVVM.ViewModelTree.Extras;
using WelmeLio.Core.MVVM.ViewModelTree.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTree
{
    /// <summary>
    /// TModel must expose a Name, but collections sort and search on the leaf's own stored Name,
    /// which starts from the model's name or from a name passed in.
    /// </summary>
    public class BoundTreeLeaf<TModel>
        : NotificationObject, IBoundTreeNode<TModel>, IDropableElement
        where TModel : INamedItem
    {
        /// <summary>
        /// Both platform separator characters, so GotoPath and EnsurePath accept paths written with
        /// either one.
        /// </summary>
        private static readonly char[] s_acPathSplit = new char[]
            {
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar
            };

        private string m_strName;
        private TModel m_itemWrap;
        /// <summary>
        /// The collection this leaf is stored in; its Owner is the parent leaf. It is null for the
        /// root and after _Unlink, which makes Parent null.
        /// </summary>
        private BoundTreeLeafCollection<TModel> m_tlcOwner;
        private BoundTreeLeafCollection<TModel> m_tlcChildren;
        private bool m_isExpanded;
        private bool m_isChecked;

        /// <summary>
        /// Root constructor: no model is attached, so HasItem is false.
        /// </summary>
        protected BoundTreeLeaf(BoundTreeLeafCollection<TModel> flcOwner, string strRootName)
        {
            m_tlcOwner = flcOwner;
            m_itemWrap = default(TModel);
            m_strName = strRootName;
        }

        internal BoundTreeLeaf(
            BoundTreeLeafCollection<TModel> flcOwner,
            string strName, TModel itemWrap)
        {
            m_tlcOwner = flcOwner;
            m_itemWrap = itemWrap;
            m_strName = strName;
            // Subscribes to the model's PropertyChanged, if it has one, so renames reach the
            // owning collection.
            _HookPropertyChanged(itemWrap);
        }

        internal BoundTreeLeaf(BoundTreeLeafCollection<TModel> flcOwner, TModel itemWrap)
        {
            m_tlcOwner = flcOwner;
            m_itemWrap = itemWrap;
            // A null model gives a null Name rather than throwing.
            m_strName = m_itemWrap?.Name;
            _HookPropertyChanged(itemWrap);
        }

        public string Name
        {
            get { return m_strName; }
            // This is because the Treeview binds to the TreeItem
            //  instead of the model. This limitation may go away if
            //  we can setup the TreeView to be viewmodelfirst, and 
            //  create a .NET focused control then backing the binding
            //  with the treeview.
            internal set { m_strName = value; }
        }

        public string LeafPath
        {
            get { return GetPath(true, false); }
        }

        public TModel Model
        {
            get { return m_itemWrap; }
        }

        object IBoundTreeNode.Model => m_itemWrap;

        public bool HasItem
        {
            // For a reference-type model this means non-null; a leaf made by Add(string) when the
            // root's CreateItem returns default has no item.
            get { return !Equals(m_itemWrap, default(TModel)); }
        }

        public bool IsRoot
        {
            // Decided by runtime type, so only a BoundTreeRoot subclass counts, and _GetRootItem
            // stops at the first one found going up.
            get { return this is BoundTreeRoot<TModel>; }
        }

        public BoundTreeLeaf<TModel> Parent
        {
            get { return m_tlcOwner?.Owner; }
        }

        public BoundTreeLeafCollection<TModel> Children
        {
            get
            {
                if (m_tlcChildren == null)
                {
                    m_tlcChildren = new BoundTreeLeafCollection<TModel>(this);
                    // The field is assigned before the opening event is raised, so a
                    // TreeLeafOpening handler that reads Children or adds to it works on this same
                    // collection instead of creating another.
                    m_tlcChildren._LeafOpening();
                }
                return m_tlcChildren;
            }
        }

        public virtual bool IsExpanded
        {
            get { return m_isExpanded; }
            set
            {
                if (SetAndNotify(ref m_isExpanded, value, "IsExpanded"))
                {
                    // Expanding a leaf expands its parent, whose setter expands its own parent, up
                    // to the root; collapsing leaves ancestors alone.
                    if (Parent != null)
                    {
                        if (m_isExpanded)
                            Parent.IsExpanded = true;
                    }
                }
            }
        }
        public bool IsSelected
        {
            // Selection is a single reference on the root, so at most one leaf per tree reads
            // true; a leaf with no root ancestor reads false.
            get
            {
                BoundTreeRoot<TModel> treeItemRoot = _GetRootItem();
                return treeItemRoot?.IsItemSelected(this) ?? false;
            }
            set
            {
                // Setting false clears the root's selection only when this leaf is the selected
                // one, so unselecting another leaf keeps the current selection.
                var treeItemRoot = _GetRootItem();
                // we cannot do anything if this has no root to control this.
                if (treeItemRoot != null && (value || treeItemRoot.IsItemSelected(this)))
                    treeItemRoot.SetSelectedItem(value ? this : null);
            }
        }
        public bool IsChecked
        {
            get { return m_isChecked; }
            set
            {
                // The root is told only after the flag actually changes, so it can raise
                // NodeCheckChanged.
                if (SetAndNotify(ref m_isChecked, value, "IsChecked"))
                {
                    var treeItemRoot = _GetRootItem();
                    // we cannot do anything if this has no root to control this.
                    treeItemRoot?.CheckChanged(this);
                }
            }
        }
        public bool IsEditing
        {
            get
            {
                BoundTreeRoot<TModel> treeItemRoot = _GetRootItem();
                return treeItemRoot?.IsItemEditing(this) ?? false;
            }
            set
            {
                BoundTreeRoot<TModel> treeItemRoot = _GetRootItem();
                // we cannot do anything if this has no root to control this.
                if (treeItemRoot != null)
                    treeItemRoot.SetEditingItem(value ? this : null);
            }
        }

        /// <summary>
        /// Called by the root for both the leaf losing and the leaf gaining selection, since the
        /// value is computed from the root and no field here changes.
        /// </summary>
        internal void NotifyIsSelectedChanged()
        {
            RaisePropertyChanged("IsSelected");
        }

        internal void NotifyIsEditingChanged()
        {
            RaisePropertyChanged("IsEditing");
        }

        /// <summary>
        /// Counts this leaf and every ancestor. For root R &gt; A &gt; B, B gives 3 with the root
        /// and 2 without; the root itself gives 1 or 0.
        /// </summary>
        public int GetDepth(bool bIncludeRoot)
        {
            int intDepth = 0;
            BoundTreeLeaf<TModel> treeItemIterator = this;
            while (treeItemIterator != null)
            {
                intDepth++;
                treeItemIterator = treeItemIterator.Parent;
            }

            if (!bIncludeRoot)
                intDepth--;

            return intDepth;
        }

        /// <summary>
        /// Path of the parent without the root name, so this leaf's own name is left out.
        /// </summary>
        public string GetPath()
        {
            return GetPath(false, false);
        }

        public string GetPath(bool bIncludeRoot)
        {
            return GetPath(false, bIncludeRoot);
        }

        /// <summary>
        /// Names are pushed from the start leaf upward, so popping yields root-first order. With R
        /// &gt; A &gt; B, B.GetPath(true, false) pushes B, A, R, drops R and returns "A/B"; the
        /// root's GetPath() returns an empty string.
        /// </summary>
        public string GetPath(bool bIncludeLeaf, bool bIncludeRoot)
        {
            var sbPath = new StringBuilder();
            var stackPath = new Stack<string>();
            BoundTreeLeaf<TModel> treeItemIterator = bIncludeLeaf ? this : Parent;
            while (treeItemIterator != null)
            {
                stackPath.Push(treeItemIterator.Name);
                treeItemIterator = treeItemIterator.Parent;
            }

            if (!bIncludeRoot && (stackPath.Count > 0))
            {
                // pull off the root
                stackPath.Pop();
            }

            while (stackPath.Count > 0)
            {
                // Segments are always joined with the alternate separator, whichever separator an
                // input path used.
                if (sbPath.Length > 0)
                    sbPath.Append(Path.AltDirectorySeparatorChar);
                sbPath.Append(stackPath.Pop());
            }

            return sbPath.ToString();
        }

        /// <summary>
        /// Walks down one child per segment from this leaf; empty segments from doubled or trailing
        /// separators are dropped, and an empty path returns this leaf. Reading Children at each
        /// step may raise TreeLeafOpening and fill that level first. Returns null at the first
        /// missing segment, with earlier leaves already expanded when selectNode is set.
        /// </summary>
        public BoundTreeLeaf<TModel> GotoPath(string strPath, bool selectNode)
        {
            BoundTreeLeaf<TModel> treeItemPath = this;
            string[] astrPath = strPath.Split(s_acPathSplit, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strPathSegment in astrPath)
            {
                treeItemPath = treeItemPath.Children.Find(strPathSegment);
                if (treeItemPath == null)
                    return null; // not found. Sufficient sleuthing complete.
                if (selectNode)
                    treeItemPath.IsExpanded = true;
            }
            if (selectNode)
                treeItemPath.IsSelected = true;
            return treeItemPath;
        }

        /// <summary>
        /// Like GotoPath, but Children.Add reuses existing leaves and creates each missing segment
        /// through the root's CreateItem.
        /// </summary>
        public BoundTreeLeaf<TModel> EnsurePath(string strPath)
        {
            BoundTreeLeaf<TModel> treeItemPath = this;
            string[] astrPath = strPath.Split(s_acPathSplit, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strPathSegment in astrPath)
            {
                if (string.IsNullOrEmpty(strPathSegment))
                    continue;
                treeItemPath = treeItemPath.Children.Add(strPathSegment);
            }
            return treeItemPath;
        }

        /// <summary>
        /// Tests this leaf first, then each ancestor; returns the first match, or null when none
        /// matches.
        /// </summary>
        public BoundTreeLeaf<TModel> FindParent(Func<BoundTreeLeaf<TModel>, bool> funcFilter)
        {
            BoundTreeLeaf<TModel> treeItemSeeker = this;
            while (treeItemSeeker != null)
            {
                if (funcFilter(treeItemSeeker))
                    break;
                treeItemSeeker = treeItemSeeker.Parent;
            }

            return treeItemSeeker;
        }

        public IEnumerable<BoundTreeLeaf<TModel>> AllSubItems()
        {
            var treeIterator = new BoundTreeLeafEnumerator<TModel>(this);
            while (treeIterator.MoveNext())
                yield return treeIterator.Current;
        }

        /// <summary>
        /// Matches names made solely of a-z in either case and 0-9; \z anchors at the true end so a
        /// trailing newline does not match. Empty gives false, and null throws on the Length read.
        /// </summary>
        public static bool IsValidName(string strName)
        {
            if (strName.Length > 0)
            {
                var regex = new Regex("^[0-9a-z]+\\z", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                return regex.IsMatch(strName);
            }
            return false;
        }

        /// <summary>
        /// Detaches this leaf on removal: the model loses its PropertyChanged subscription and is
        /// dropped, and clearing the owner makes Parent and _GetRootItem return null from then on.
        /// </summary>
        internal void _Unlink()
        {
            if (!Equals(m_itemWrap, default(TModel)))
            {
                _UnHookPropertyChanged(m_itemWrap);
                m_itemWrap = default(TModel);
            }
            // m_tlcChildren should be cleared by calling function.
            m_tlcOwner = null;
        }

        /// <summary>
        /// Returns null when neither this leaf nor any ancestor is a BoundTreeRoot, as after
        /// _Unlink; the property setters then do nothing.
        /// </summary>
        internal BoundTreeRoot<TModel> _GetRootItem()
        {
            BoundTreeLeaf<TModel> treeItemRoot = this;
            while (treeItemRoot != null)
            {
                if (treeItemRoot.IsRoot)
                    break;
                treeItemRoot = treeItemRoot.Parent;
            }

            return treeItemRoot as BoundTreeRoot<TModel>;
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old model to the new one so only the
        /// current model can trigger repositioning; the leaf's Name is left as it is.
        /// </summary>
        internal void _UpdateModel(TModel tItem)
        {
            if (!Equals(m_itemWrap, default(TModel)))
            {
                _UnHookPropertyChanged(m_itemWrap);
                m_itemWrap = default(TModel);
            }

            if (Equals(m_itemWrap, default(TModel)))
            {
                m_itemWrap = tItem;
                _HookPropertyChanged(m_itemWrap);
            }
        }

        private void _HookPropertyChanged(TModel tModel)
        {
            // Models without INotifyPropertyChanged are wrapped with no subscription, so their
            // renames never reposition the leaf.
            var npc = tModel as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged += _itemWrap_PropertyChanged;
            }
        }

        private void _UnHookPropertyChanged(TModel tModel)
        {
            var npc = tModel as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged -= _itemWrap_PropertyChanged;
            }
        }

        private void _itemWrap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change is forwarded, but the collection only acts when the flag marks
            // a Name change.
            var item = (TModel)sender;
            // we want to update the tree leaf collection, for a rename, it finds it in sorted order and repositions it.
            m_tlcOwner._UpdateItem(this, item, e.PropertyName == "Name");
        }
    }
}
