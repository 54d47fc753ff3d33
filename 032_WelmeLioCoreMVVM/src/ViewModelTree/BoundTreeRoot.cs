/*
 * Top node of a bound tree that also coordinates it. It fixes the name comparison each child
 * collection copies, tracks the single selected and single editing leaf, and raises the tree-wide
 * events that leaves and collections route through it: current node, check changes, leaf opening
 * and structural changes. A nesting counter lets recursive removals report once, at the outermost
 * call. Subclasses supply models for newly named leaves by overriding CreateItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModelTree.Events;
using WelmeLio.Core.MVVM.ViewModelTree.Interface;
using WelmeLio.Core.Collections.Constant;

namespace WelmeLio.Core.MVVM.ViewModelTree
{
    public abstract class BoundTreeRoot<TModel>
        : BoundTreeLeaf<TModel>, IBoundTreeRoot<TModel>, IEnumerable<BoundTreeLeaf<TModel>>
        where TModel : INamedItem
    {
        private readonly StringComparison m_stringComparison;
        /// <summary>
        /// Nesting depth of removals in progress; zero when none.
        /// </summary>
        private int m_intDeleteDepth;
        /// <summary>
        /// The one selected leaf of the whole tree, or null.
        /// </summary>
        private BoundTreeLeaf<TModel> m_treeItemSelected;
        private BoundTreeLeaf<TModel> m_treeItemEditing;

        /// <summary>
        /// A null owner makes the root's Parent null, and it wraps no model.
        /// </summary>
        protected BoundTreeRoot(string strRootName, StringComparison stringComparison)
            : base(null, strRootName)
        {
            m_stringComparison = stringComparison;
        }

        public StringComparison NameComparison
        {
            get { return m_stringComparison; }
        }

        #region IEnumerable support

        /// <summary>
        /// Enumerating the root yields one element, the root itself; its children come from
        /// Children.
        /// </summary>
        public IEnumerator<BoundTreeLeaf<TModel>> GetEnumerator()
        {
            yield return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            yield return this;
        }
        #endregion

        #region Public virtual methods

        /// <summary>
        /// Called by a collection's Add(string) for a new name; the base returns default, leaving
        /// that leaf without an item.
        /// </summary>
        public virtual TModel CreateItem(BoundTreeLeaf<TModel> treeLeafParent, string strName)
        {
            return default(TModel);
        }

        #region Events

        /// <summary>
        /// The backing events are private so only the On and _Fire methods here raise them; the
        /// public events just forward subscriptions.
        /// </summary>
        private event BoundTreeNodeChangeEventDelegate<TModel> _evntNodeCurrentChanged;
        public event BoundTreeNodeChangeEventDelegate<TModel> CurrentNodeChanged
        {
            add { _evntNodeCurrentChanged += value; }
            remove { _evntNodeCurrentChanged -= value; }
        }

        protected virtual void OnCurrentNodeChanged(BoundTreeLeaf<TModel> item)
        {
            if (_evntNodeCurrentChanged != null)
            {
                _evntNodeCurrentChanged(this, new BoundTreeNodeChangeEventArgs<TModel>(item));
            }
        }
        
        private event BoundTreeChangeEventDelegate<TModel> _eventTreeChanged;
        public event BoundTreeChangeEventDelegate<TModel> TreeChanged
        {
            add { _eventTreeChanged += value; }
            remove { _eventTreeChanged -= value; }
        }

        private event BoundTreeLeafOpeningEventDelegate<TModel> _eventTreeLeafOpening;
        public event BoundTreeLeafOpeningEventDelegate<TModel> TreeLeafOpening
        {
            add { _eventTreeLeafOpening += value; }
            remove { _eventTreeLeafOpening -= value; }
        }


        private event BoundTreeNodeChangeEventDelegate<TModel> _evntNodeCheckChanged;
        public event BoundTreeNodeChangeEventDelegate<TModel> NodeCheckChanged
        {
            add { _evntNodeCheckChanged += value; }
            remove { _evntNodeCheckChanged -= value; }
        }

        protected virtual void OnNodeCheckChanged(BoundTreeLeaf<TModel> item)
        {
            if (_evntNodeCheckChanged != null)
            {
                _evntNodeCheckChanged(this, new BoundTreeNodeChangeEventArgs<TModel>(item));
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Nodes at depth below intNumLayers expand and all deeper ones collapse: with 1 the root
        /// expands and its children collapse, with 0 the root collapses too. Every node's Children
        /// is read, so unopened leaves raise TreeLeafOpening during the walk.
        /// </summary>
        public void ExpandFirstLayers(int intNumLayers)
        {
            _ExpandLayer(intNumLayers, 0, this);
        }
        private void _ExpandLayer(int intNumLayers, int intDepth, BoundTreeLeaf<TModel> treeItemOwner)
        {
            // Parents are set before children, so an expanding child finds its ancestors already
            // expanded.
            treeItemOwner.IsExpanded = intDepth < intNumLayers;
            foreach (BoundTreeLeaf<TModel> treeItem in treeItemOwner.Children)
                _ExpandLayer(intNumLayers, intDepth + 1, treeItem);
        }

        internal bool IsItemSelected(BoundTreeLeaf<TModel> treeItemSelected)
        {
            return m_treeItemSelected == treeItemSelected;
        }

        /// <summary>
        /// No-op when already selected. The old leaf is notified before the new one, each
        /// re-reading IsSelected against the updated field, then CurrentNodeChanged reports the new
        /// selection, which may be null.
        /// </summary>
        internal void SetSelectedItem(BoundTreeLeaf<TModel> treeItemSelected)
        {
            if (m_treeItemSelected != treeItemSelected)
            {
                BoundTreeLeaf<TModel> treeItemUnselect = m_treeItemSelected;
                m_treeItemSelected = treeItemSelected;
                if (treeItemUnselect != null)
                    treeItemUnselect.NotifyIsSelectedChanged();
                if (m_treeItemSelected != null)
                    m_treeItemSelected.NotifyIsSelectedChanged();
                OnCurrentNodeChanged(m_treeItemSelected);
            }
        }

        internal void CheckChanged(BoundTreeLeaf<TModel> treeItemChecked)
        {
                OnNodeCheckChanged(treeItemChecked);
        }

        internal bool IsItemEditing(BoundTreeLeaf<TModel> treeItemEditing)
        {
            return m_treeItemEditing == treeItemEditing;
        }

        /// <summary>
        /// Same pattern as selection, but no tree event is raised.
        /// </summary>
        internal void SetEditingItem(BoundTreeLeaf<TModel> treeItemEditing)
        {
            if (m_treeItemEditing != treeItemEditing)
            {
                BoundTreeLeaf<TModel> treeItemUnedit = m_treeItemEditing;
                m_treeItemEditing = treeItemEditing;
                if (treeItemUnedit != null)
                    treeItemUnedit.NotifyIsEditingChanged();
                if (m_treeItemEditing != null)
                    m_treeItemEditing.NotifyIsEditingChanged();
            }
        }

        /// <summary>
        /// True only for the call that raises depth from 0 to 1. Removing A with one child: Remove
        /// starts (1, true), A's Clear starts (2, false) and ends (1, false), then Remove ends (0,
        /// true).
        /// </summary>
        internal bool _StartRemove()
        {
            m_intDeleteDepth++;
            return (m_intDeleteDepth == 1);
        }

        /// <summary>
        /// True when the last open removal ends; an end without a matching start throws
        /// ApplicationException.
        /// </summary>
        internal bool _EndRemove()
        {
            m_intDeleteDepth--;
            if (m_intDeleteDepth < 0)
                throw new System.ApplicationException("Start and end delete calls uneven.");
            return (m_intDeleteDepth == 0);
        }

        internal void _FireLeafOpening(BoundTreeLeaf<TModel> treeLeafOpening, BoundTreeLeafCollection<TModel> leafCollection)
        {
            if (_eventTreeLeafOpening != null)
            {
                var e = new BoundTreeLeafOpeningEventArgs<TModel>(treeLeafOpening, leafCollection);
                _eventTreeLeafOpening(this, e);
            }
        }

        internal void _FireChangeEvent(CollectionChangeAction changeAction, BoundTreeLeaf<TModel> treeLeaftreeLeaf)
        {
            if (_eventTreeChanged != null)
            {
                _eventTreeChanged(this, new BoundTreeChangeEventArgs<TModel>(changeAction, treeLeaftreeLeaf));
            }
        }

        internal void _FireChangeEvent(CollectionChangeAction changeAction, BoundTreeLeaf<TModel> treeLeaftreeLeaf, int intIndex)
        {
            if (_eventTreeChanged != null)
            {
                _eventTreeChanged(this, new BoundTreeChangeEventArgs<TModel>(changeAction, treeLeaftreeLeaf, intIndex));
            }
        }

        /// <summary>
        /// Takes the old index before the new one.
        /// </summary>
        internal void _FireChangeEvent(CollectionChangeAction changeAction, BoundTreeLeaf<TModel> treeLeaftreeLeaf,
            int intOldIndex, int intNewIndex)
        {
            if (_eventTreeChanged != null)
            {
                _eventTreeChanged(this, new BoundTreeChangeEventArgs<TModel>(changeAction, treeLeaftreeLeaf, intOldIndex, intNewIndex));
            }
        }
    }
}
