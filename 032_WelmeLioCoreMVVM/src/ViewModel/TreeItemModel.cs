using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Events;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel
    {
    /// <summary>
    ///     Tree-based MVVM viewer. Works with tree collection models.
    ///     <see cref="IEditableItem"/>
    /// </summary>
    /// <typeparam name="TModel">Source model for tree items.</typeparam>
    public class TreeItemModel<TModel> : NotificationObject, IEditableItem, IModelViewItem<TModel>
        where TModel : ITreeNode<TModel>
        {
        #region Private Members

        /// <summary>
        /// Both Item and NodeItem return this same model.
        /// </summary>
        private readonly TModel              _treeNodeModel;
        /// <summary>
        /// Null only for the root, which is built through the protected constructor.
        /// </summary>
        private readonly TreeItemModel<TModel> _parent;
        private TreeItemModelCollection<TModel> _collectionChildren;
        private bool               _isExpanded;
        private bool               _isChecked;
        #endregion // Private Members
        #region Construction

        /// <summary>
        ///     For creating a classic entry.
        /// </summary>
        /// <param name="treeNodeModel"></param>
        protected TreeItemModel(TModel treeNodeModel)
            {
            _treeNodeModel = treeNodeModel;
            _parent        = null;
            }

        /// <summary>
        ///     For creating a tree branch item.
        /// </summary>
        /// <param name="treeNodeModel">Source model.</param>
        /// <param name="parent">Parent branch.</param>
        internal TreeItemModel(TModel treeNodeModel, TreeItemModel<TModel> parent)
            {
            _treeNodeModel = treeNodeModel;
            _parent        = parent;
            }
        #endregion // Construction
        #region Public Properties

        /// <summary>
        ///     Retrieves the model item for this view item.
        /// </summary>
        public TModel Item => _treeNodeModel;

        /// <summary>
        ///     Retrieves the model item for this tree node item.
        /// </summary>
        public TModel NodeItem => _treeNodeModel;

        /// <summary>
        ///     Retrieves the parent item for this item.
        /// </summary>
        public TreeItemModel<TModel> Parent => _parent;

        /// <summary>
        ///     Child part of tree model collection.
        /// </summary>
        public TreeItemModelCollection<TModel> Children
            {
            get
                {
                // Built lazily on first access, so a collapsed subtree that is never read creates
                // no child view models.
                if (_collectionChildren == null)
                    _collectionChildren = new TreeItemModelCollection<TModel>(this, model => new TreeItemModel<TModel>(model, this));
                return _collectionChildren;
                }
            }

        /// <summary>
        ///     Expands/collapses/get state of child items under this item.
        /// </summary>
        public virtual bool IsExpanded
            {
            get { return _isExpanded; }
            set
                {
                // Stops when the value is unchanged, which also ends the upward chain once an
                // ancestor is already expanded.
                if (!SetAndNotify(ref _isExpanded, value, nameof(IsExpanded)))
                    return;
                // Expanding a node expands every ancestor up to the root; collapsing leaves the
                // ancestors alone.
                if (_parent != null && _isExpanded)
                    {
                    // If we expand, parent must also expand.
                    _parent.IsExpanded = true;
                    }
                }
            }


        /// <summary>
        ///     Gets/sets if this item is selected in this tree.
        /// </summary>
        public bool IsSelected
            {
            // Selection is stored once on the root rather than on each node, so at most one node
            // per tree is selected.
            get
                {
                var tTreeRoot = FindRoot();
                return tTreeRoot != null && tTreeRoot.IsItemSelected(this);
                }
            set
                {
                // Setting false clears the tree's selection only when this node is the
                // selected one.
                var tTreeRoot = FindRoot();
                if (tTreeRoot != null && (value || tTreeRoot.IsItemSelected(this)))
                    tTreeRoot.SetSelectedItem(value ? this : null);
                }
            }

        /// <summary>
        ///     Gets the check state of this tree item.
        /// </summary>
        public bool IsChecked
            {
            get { return _isChecked; }
            set
                {
                if (!SetAndNotify(ref _isChecked, value, nameof(IsChecked)))
                    return;
                // The root's check event fires only when the value actually changed.
                var tTreeRoot = FindRoot();
                tTreeRoot?.CheckChanged(this);
                }
            }

        /// <summary>
        ///     Gets/sets if this item is being edited.
        /// </summary>
        public bool IsEditing
            {
            get
                {
                var tTreeRoot = FindRoot();
                return tTreeRoot != null && tTreeRoot.IsItemEditing(this);
                }
            set
                {
                var tTreeRoot = FindRoot();
                // Editing, like selection, is single-valued and held on the root; setting false
                // ends any edit in the tree.
                tTreeRoot?.SetEditingItem(value ? this : null);
                }
            }
        #endregion // Public Properties
        #region Public Interface

        /// <summary>
        ///     For notifying event when selected status changes.
        /// </summary>
        internal void NotifyIsSelectedChanged() => RaisePropertyChanged(nameof(IsSelected));

        /// <summary>
        ///     For notifying event when editing status changes.
        /// </summary>
        internal void NotifyIsEditingChanged() => RaisePropertyChanged(nameof(IsEditing));

        /// <summary>
        ///     Retreives the root of this tree.
        /// </summary>
        /// <returns></returns>
        private TreeItemModelRoot<TModel> FindRoot()
            {
            // Returns the first ancestor, or this node, that is a root; a node with no root
            // ancestor cannot select or edit.
            for (var tWalk = this; tWalk != null; tWalk = tWalk._parent)
                {
                var tTreeRoot = tWalk as TreeItemModelRoot<TModel>;
                if (tTreeRoot != null)
                    return tTreeRoot;
                }
            return null;
            }
        #endregion // Public Interface
        }
    /// <summary>
    ///     Child collection of tree view model.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public class TreeItemModelCollection<TModel> : MMVCollectionBase<TModel, TreeItemModel<TModel>>
        where TModel : ITreeNode<TModel>
        {
        /// <summary>
        ///     Constructor. Creates tree view collection.
        /// </summary>
        /// <param name="treeModelOwner"></param>
        /// <param name="funcCreateDest"></param>
        public TreeItemModelCollection(TreeItemModel<TModel> treeModelOwner, Func<TModel, TreeItemModel<TModel>> funcCreateDest)
            : base(treeModelOwner.NodeItem.Children, funcCreateDest)
            {
            }

        /// <summary>
        ///     Called when items are added to the tree collection.
        /// </summary>
        /// <param name="tModelView"></param>
        protected override void OnItemAdded(TreeItemModel<TModel> tModelView)
            {
            base.OnItemAdded(tModelView);
            }


        /// <summary>
        ///     Called when items are removed from the collection.
        /// </summary>
        /// <param name="tModelView"></param>
        protected override void OnItemRemoving(TreeItemModel<TModel> tModelView)
            {
            base.OnItemRemoving(tModelView);
            }


        /// <summary>
        ///     Called when items are cleared from the collection.
        /// </summary>
        protected override void OnListClearing()
            {
            base.OnListClearing();
            }
        }
    /// <summary>
    ///     Root item of a tree item model view.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public class TreeItemModelRoot<TModel> : TreeItemModel<TModel>, IEnumerable<TreeItemModel<TModel>>
        where TModel : ITreeNode<TModel>
        {
        #region Private Members

        /// <summary>
        /// The single selected node for the whole tree, or null.
        /// </summary>
        private TreeItemModel<TModel> _treeItemSelected;
        private TreeItemModel<TModel> _treeItemEditing;
        private event NodeChangeEventDelegate<TModel> _evntNodeCurrentChanged;
        private event NodeChangeEventDelegate<TModel> _evntNodeCheckChanged;
        #endregion // Private Members

        /// <summary>
        ///     Constructs root of tree model tile view.
        /// </summary>
        /// <param name="treeNodeModel"></param>
        public TreeItemModelRoot(TModel treeNodeModel)
            : base(treeNodeModel)
            {
            }

        #region Public Properties

        /// <summary>
        ///     Retrieves/sets the current node.
        /// </summary>
        public TreeItemModel<TModel> SelectedNode
            {
            get { return _treeItemSelected; }
            set { SetSelectedItem(value); }
            }
        #endregion // Public Properties
        #region IEnumerable<ITreeItemModel<TModel>> Members

        /// <summary>
        ///     Enumerator interface.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<TreeItemModel<TModel>> GetEnumerator() { yield return this; }

        /// <summary>
        ///     Enumerator interface.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator() { yield return this; }
        #endregion // IEnumerable<ITreeItemModel<TModel>> Members
        #region Public Interface

        /// <summary>
        ///     Function that expands the first N layers of the tree, if available.
        /// </summary>
        /// <param name="intNumLayers"></param>
        public void ExpandFirstLayers(int intNumLayers)
            {
            _ExpandLayer(intNumLayers, 0, this);
            }

        /// <summary>
        ///     Walks through the tree, expanding items down to the given depth.
        /// </summary>
        public void _ExpandLayer(int intNumLayers, int intDepth, TreeItemModel<TModel> treeItemOwner)
            {
            // Nodes at the limit depth are still expanded; only their children are not. For
            // example, a limit of 1 expands the root and its children, but not the grandchildren.
            treeItemOwner.IsExpanded = true;
            // Only auto-expand less than the given limit.
            if (intDepth >= intNumLayers)
                return;
            foreach (var treeItemChild in treeItemOwner.Children)
                _ExpandLayer(intNumLayers, intDepth + 1, treeItemChild);
            }
        #endregion // Public Interface
        #region Event Overrides - Current Node

        /// <summary>
        ///     Adds event handler to event for listening for selection events.
        /// </summary>
        public event NodeChangeEventDelegate<TModel> CurrentNodeChanged
            {
            add { _evntNodeCurrentChanged += value; }
            remove { _evntNodeCurrentChanged -= value; }
            }

        /// <summary>
        ///     Fires when an item changes selection.
        /// </summary>
        protected virtual void OnCurrentNodeChanged(TreeItemModel<TModel> item)
            {
            if (_evntNodeCurrentChanged != null)
                _evntNodeCurrentChanged(this, new NodeChangeEventEventArgs<TModel>(item));
            }
        #endregion // Event Overrides
        #region Event Overrides - Node Check

        /// <summary>
        ///     Adds event handler to event for listening for check node events.
        /// </summary>
        public event NodeChangeEventDelegate<TModel> NodeCheckChanged
            {
            add { _evntNodeCheckChanged += value; }
            remove { _evntNodeCheckChanged -= value; }
            }

        /// <summary>
        ///     Fires when an item changes check.
        /// </summary>
        protected virtual void OnNodeCheckChanged(TreeItemModel<TModel> item)
            {
            if (_evntNodeCheckChanged != null)
                _evntNodeCheckChanged(this, new NodeChangeEventEventArgs<TModel>(item));
            }
        #endregion // Event Overrides
        #region Event Setup

        /// <summary>
        ///     Called when a tree item has checked status changed, to call event.
        /// </summary>
        internal void CheckChanged(TreeItemModel<TModel> treeItemChecked)
            {
            OnNodeCheckChanged(treeItemChecked);
            }

        /// <summary>
        ///     Determines if the given item is selected for this tree.
        /// </summary>
        internal bool IsItemSelected(TreeItemModel<TModel> treeItemSelected) => _treeItemSelected == treeItemSelected;

        /// <summary>
        ///     Notification from a view item that it has changed selection.
        /// </summary>
        internal void SetSelectedItem(TreeItemModel<TModel> treeItemSelected)
            {
            if (_treeItemSelected != treeItemSelected)
                {
                var treeItemOld = _treeItemSelected;
                // Assigned before the notifications so both the old and new node read the updated
                // selection.
                _treeItemSelected = treeItemSelected;
                treeItemOld?.NotifyIsSelectedChanged();
                _treeItemSelected?.NotifyIsSelectedChanged();
                // Fires with null when the selection is cleared.
                OnCurrentNodeChanged(_treeItemSelected);
                }
            }

        /// <summary>
        ///     Determines if the given item is the one selected for edit.
        /// </summary>
        internal bool IsItemEditing(TreeItemModel<TModel> treeItemEditing) => _treeItemEditing == treeItemEditing;

        /// <summary>
        ///     Sets an item to come into edit state, and the other to exit.
        /// </summary>
        internal void SetEditingItem(TreeItemModel<TModel> treeItemEditing)
            {
            if (_treeItemEditing != treeItemEditing)
                {
                var treeItemOld = _treeItemEditing;
                // Stored before notifying so both nodes re-evaluate IsEditing against the new
                // state.
                _treeItemEditing = treeItemEditing;
                treeItemOld?.NotifyIsEditingChanged();
                _treeItemEditing?.NotifyIsEditingChanged();
                }
            }

        #endregion // Event Setup
        }
    }
