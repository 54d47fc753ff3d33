/*
 * Holds the children of one tree leaf as a list kept sorted by leaf Name under the
 * StringComparison the root supplies, so each lookup is a binary search and names stay unique
 * within the list. New leaves are inserted where the search reports, and inserts, removals, clears
 * and rename moves raise both this collection's CollectionChanged for bound views and the root's
 * TreeChanged for tree-wide listeners. Removal and clearing recurse through the subtree, using the
 * root's delete-depth counter so only the outermost operation sends the final notifications.
 * Renames arrive from leaves through _UpdateItem, which repositions the leaf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModelTree.Interface;
using WelmeLio.Core.Extensions;

namespace WelmeLio.Core.MVVM.ViewModelTree
{
    public class BoundTreeLeafCollection<TModel>
        : NotificationObject, INotifyCollectionChanged, IReadOnlyList<BoundTreeLeaf<TModel>>
    where TModel : INamedItem
    {
        /// <summary>
        /// Leaf whose children these are; its _GetRootItem supplies the root for events and model
        /// creation.
        /// </summary>
        private readonly BoundTreeLeaf<TModel> m_tlOwner;
        /// <summary>
        /// Kept sorted ascending by leaf Name under m_stringComparison with no two entries
        /// comparing equal; _FindLocation depends on this.
        /// </summary>
        private readonly List<BoundTreeLeaf<TModel>> m_lstItems = new List<BoundTreeLeaf<TModel>>();
        private readonly StringComparison m_stringComparison;
        /// <summary>
        /// Set while _UpdateItem applies a rename, so a re-entrant update is ignored.
        /// </summary>
        private bool m_bRenaming;

        internal BoundTreeLeafCollection(BoundTreeLeaf<TModel> flOwner)
        {
            m_tlOwner = flOwner;
            // The root's collection copies the root's comparison, and each lower collection copies
            // its owner's parent collection's, so the whole tree shares one comparison.
            if (m_tlOwner.IsRoot)
                m_stringComparison = m_tlOwner._GetRootItem().NameComparison;
            else
                m_stringComparison = flOwner.Parent.Children.NameComparison;
        }

        internal BoundTreeLeaf<TModel> Owner
        {
            get { return m_tlOwner; }
        }
        #region INotifyCollectionChanged members

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Argument-less form, used for Reset after Clear; each form builds event args only when
        /// someone is subscribed.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
        {
            if (CollectionChanged != null)
            {
                var e = new NotifyCollectionChangedEventArgs(changeAction);
                CollectionChanged(this, e);
            }
        }
        /// <summary>
        /// Single-item form, used for Add and Remove with the item's list index.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, BoundTreeLeaf<TModel> value, int intIndex)
        {
            if (CollectionChanged != null)
            {
                var e = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
                CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Move form: intIndex is the new position and oldIndex the previous one, the order
        /// NotifyCollectionChangedEventArgs takes them.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, BoundTreeLeaf<TModel> value,
                                                  int intIndex, int oldIndex)
        {
            if (CollectionChanged != null)
            {
                var e = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, oldIndex);
                CollectionChanged(this, e);
            }
        }
        #endregion

        #region IReadOnlyList members
        public int Count
        {
            get { return m_lstItems.Count; }
        }
        #endregion

        #region Public members
        public BoundTreeLeaf<TModel> this[int intIndex]
        {
            get { return m_lstItems[intIndex]; }
        }

        internal StringComparison NameComparison
        {
            get { return m_stringComparison; }
        }

        public BoundTreeLeaf<TModel> Add<TUpdateModel>(
            TUpdateModel tItem,
            Action<TUpdateModel, TUpdateModel> actionUpdate)
            where TUpdateModel : TModel
        {
            // The leaf name is the model's own Name.
            return Add(tItem.Name, tItem, actionUpdate);

        }

        /// <summary>
        /// Upsert by name. A missing name gets a new leaf wrapping tItem, without calling
        /// actionUpdate. An existing leaf is kept; it receives tItem only if it has no model, and
        /// then actionUpdate gets the same object twice. The cast of an existing model throws
        /// InvalidCastException if it is not a TUpdateModel.
        /// </summary>
        public BoundTreeLeaf<TModel> Add<TUpdateModel>(
            string strName,
            TUpdateModel tItem,
            Action<TUpdateModel, TUpdateModel> actionUpdate)
            where TUpdateModel : TModel
        {
            BoundTreeLeaf<TModel> treeLeaf;
            int intLoc = _FindLocation(strName);
            if (intLoc < 0)
            {

                var treeItemRoot = m_tlOwner._GetRootItem();
                treeLeaf = new BoundTreeLeaf<TModel>(this, strName, tItem);
                // A negative search result is the complement of the insertion point, so ~intLoc
                // keeps the order: with "a" and "c" present, "b" gives -2 and is inserted at index
                // 1.
                m_lstItems.Insert(~intLoc, treeLeaf);
                // The view's notification goes first, then the root's tree-wide Added event, both
                // with the same index.
                OnCollectionChanged(NotifyCollectionChangedAction.Add, treeLeaf, ~intLoc);
                treeItemRoot._FireChangeEvent(CollectionChangeAction.Added, treeLeaf, ~intLoc);
            }
            else
            {
                treeLeaf = m_lstItems[intLoc];
                if (!treeLeaf.HasItem)
                    treeLeaf._UpdateModel(tItem);
                actionUpdate(tItem, (TUpdateModel)treeLeaf.Model);
            }
            return treeLeaf;
        }
        /// <summary>
        /// A new leaf gets actionCreate then actionUpdate before insertion; its position comes from
        /// tSource.Name but its Name from the created model, so the two must agree for the list to
        /// stay sorted. An existing leaf without a model gets a freshly created one, and
        /// actionUpdate runs in both branches.
        /// </summary>
        public BoundTreeLeaf<TModel> Add<TSource, TUpdateModel>(
            TSource tSource,
            Func<TSource, TUpdateModel> actionCreate,
            Action<TSource, TUpdateModel> actionUpdate)
            where TSource : INamedItem
            where TUpdateModel : TModel
        {
            BoundTreeLeaf<TModel> treeLeaf;
            int intLoc = _FindLocation(tSource.Name);
            if (intLoc < 0)
            {
                var treeItemRoot = m_tlOwner._GetRootItem();
                TModel tModel = actionCreate(tSource);
                actionUpdate(tSource, (TUpdateModel)tModel);
                treeLeaf = new BoundTreeLeaf<TModel>(this, tModel);
                m_lstItems.Insert(~intLoc, treeLeaf);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, treeLeaf, ~intLoc);
                treeItemRoot._FireChangeEvent(CollectionChangeAction.Added, treeLeaf, ~intLoc);
            }
            else
            {
                treeLeaf = m_lstItems[intLoc];
                // if we recreated the item, then reset.
                if (!treeLeaf.HasItem)
                {
                    TModel tMode = actionCreate(tSource);
                    treeLeaf._UpdateModel(tMode);
                }
                actionUpdate(tSource, (TUpdateModel)treeLeaf.Model);
            }
            return treeLeaf;
        }

        /// <summary>
        /// Applies the name-based Add rule to each item in turn with one root lookup; each new leaf
        /// raises its own Add notification rather than one batch.
        /// </summary>
        public void AddRange<TUpdateModel>(
            IEnumerable<TUpdateModel> enumFill,
            Action<TUpdateModel, TUpdateModel> actionUpdate)
            where TUpdateModel : TModel
        {
            var treeItemRoot = m_tlOwner._GetRootItem();
            foreach (TUpdateModel updateItem in enumFill)
            {
                int loc = _FindLocation(updateItem.Name);
                if (loc < 0)
                {
                    var treeLeaf = new BoundTreeLeaf<TModel>(this, updateItem);
                    m_lstItems.Insert(~loc, treeLeaf);
                    OnCollectionChanged(NotifyCollectionChangedAction.Add, treeLeaf, ~loc);
                    treeItemRoot._FireChangeEvent(CollectionChangeAction.Added, treeLeaf, ~loc);
                }
                else
                {
                    var treeLeaf = m_lstItems[loc];
                    if (!treeLeaf.HasItem)
                        treeLeaf._UpdateModel(updateItem);
                    actionUpdate(updateItem, (TUpdateModel)treeLeaf.Model);
                }
            }
        }

        /// <summary>
        /// Adds under the first free name: strName itself, else "strName 2", "strName 3" and so on.
        /// </summary>
        public BoundTreeLeaf<TModel> AddNextName(string strName)
        {
            string strFoundName = _FindNextName(strName, true);
            return Add(strFoundName);
        }
        /// <summary>
        /// Builds the model through the root's CreateItem, whose base version returns default and
        /// so gives a leaf with no item. An existing name returns its leaf unchanged.
        /// </summary>
        public BoundTreeLeaf<TModel> Add(string strName)
        {
            BoundTreeLeaf<TModel> treeLeaf;
            int intLoc = _FindLocation(strName);
            if (intLoc < 0)
            {
                BoundTreeRoot<TModel> treeItemRoot = m_tlOwner._GetRootItem();
                TModel tItem = treeItemRoot.CreateItem(m_tlOwner, strName);
                treeLeaf = new BoundTreeLeaf<TModel>(this, tItem);
                // Set explicitly because the constructor took the name from the model, which may
                // be missing or named differently.
                treeLeaf.Name = strName;
                m_lstItems.Insert(~intLoc, treeLeaf);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, treeLeaf, ~intLoc);
                treeItemRoot._FireChangeEvent(CollectionChangeAction.Added, treeLeaf, ~intLoc);
            }
            else
            {
                treeLeaf = m_lstItems[intLoc];
            }
            return treeLeaf;
        }

        public void Remove(BoundTreeLeaf<TModel> flDelete)
        {
            // Removal is by name only, so this removes the leaf of that name here even if flDelete
            // belongs to another collection.
            Remove(flDelete.Name);
        }

        public void Remove(string strName)
        {
            // Unknown names are ignored.
            int intIndex = IndexOf(strName);
            if (intIndex != -1)
            {
                var treeItemRoot = m_tlOwner._GetRootItem();
                BoundTreeLeaf<TModel> treeLeafRemove = m_lstItems[intIndex];
                // True only for the outermost removal in progress on the tree, so nested removals
                // of descendants raise nothing of their own.
                bool bNotify = treeItemRoot._StartRemove();
                // This is the best place to send this notification, since if this
                // call stack has previously already told it to start removing, we need
                // to just make sure the root item knows it's about to change.
                if (bNotify)
                    treeItemRoot._FireChangeEvent(CollectionChangeAction.Removing, treeLeafRemove, intIndex);

                // Reading Children on a never-opened leaf first creates it and raises
                // TreeLeafOpening. The subtree is cleared and the leaf unlinked before it leaves
                // the list, so Removed is sent for a fully detached leaf.
                treeLeafRemove.Children.Clear();
                treeLeafRemove._Unlink();
                m_lstItems.RemoveAt(intIndex);
                // Back at depth zero only in the outermost call; then the view hears Remove and
                // the root hears Removed, both with the index the leaf had.
                bNotify = treeItemRoot._EndRemove();
                if (bNotify)
                {
                    OnCollectionChanged(NotifyCollectionChangedAction.Remove, treeLeafRemove, intIndex);
                    treeItemRoot._FireChangeEvent(CollectionChangeAction.Removed, treeLeafRemove, intIndex);

                }
            }
        }

        public void Clear()
        {
            // An empty collection returns at once with no events.
            if (m_lstItems.Count == 0)
                return;
            BoundTreeRoot<TModel> treeItemRoot = m_tlOwner._GetRootItem();
            // Result ignored: a clear sends no Removing, only the final Reset.
            treeItemRoot._StartRemove();

            foreach (BoundTreeLeaf<TModel> treeItem in m_lstItems)
            {
                treeItem.Children.Clear();
                treeItem._Unlink();
            }
            m_lstItems.Clear();

            // A Clear run inside Remove or a parent Clear sends nothing; a top-level Clear sends
            // Reset to the view and to the root along with the owning leaf.
            if (treeItemRoot._EndRemove())
            {
                OnCollectionChanged(NotifyCollectionChangedAction.Reset);
                treeItemRoot._FireChangeEvent(CollectionChangeAction.Reset, m_tlOwner);
            }
        }

        /// <summary>
        /// Null when no leaf has that name under this collection's comparison.
        /// </summary>
        public BoundTreeLeaf<TModel> Find(string strName)
        {
            int intLoc = _FindLocation(strName);
            if (intLoc >= 0)
                return m_lstItems[intLoc];
            return null;
        }

        public bool Contains(string strName)
        {
            return IndexOf(strName) != -1;
        }

        public int IndexOf(string strName)
        {
            int intIndex = _FindLocation(strName);
            // A negative search result is turned into -1, hiding the insertion point.
            if (intIndex >= 0)
                return intIndex;
            return -1;
        }
        #endregion

        #region IEnumerable support

        /// <summary>
        /// Wraps the List enumerator, so changing the collection while enumerating throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<BoundTreeLeaf<TModel>> GetEnumerator()
        {
            var enumSource = m_lstItems.GetEnumerator();
            while (enumSource.MoveNext())
                yield return enumSource.Current;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_lstItems.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Only Name changes act. The leaf's stored Name still holds the old name, so it finds the
        /// old position while tItem.Name finds the new one.
        /// </summary>
        internal void _UpdateItem(BoundTreeLeaf<TModel> treeLeaf, TModel tItem, bool bRename)
        {
            if (m_bRenaming)
                return;
            if (bRename)
            {
                BoundTreeRoot<TModel> treeItemRoot = m_tlOwner._GetRootItem();
                try
                {
                    m_bRenaming = true;
                    int intOldLoc;
                    int intLoc = _FindLocation(tItem.Name);
                    intOldLoc = _FindLocation(treeLeaf.Name);

                    // A hit on the old position means the names compare equal, such as a case-only
                    // change under a case-insensitive comparison, so only the spelling is updated.
                    // A hit elsewhere means a sibling has the name, and the exception reaches
                    // whatever raised the model's PropertyChanged.
                    if (intLoc >= 0)
                    {
                        if (intLoc == intOldLoc)
                        {
                            treeLeaf.Name = tItem.Name;
                            return;
                        }
                        throw new ArgumentOutOfRangeException("The name '" + tItem + "' already exists in this folder.");
                    }

                    m_lstItems.RemoveAt(intOldLoc);
                    treeLeaf.Name = tItem.Name;
                    // The insertion point was found with the leaf still listed, so it is one too
                    // high when past the old slot. With a, b, c and a renamed bb: old 0, insertion
                    // 2, adjusted to 1, giving b, bb, c.
                    intLoc = ~intLoc;
                    if (intLoc > intOldLoc)
                        intLoc--;
                    m_lstItems.Insert(intLoc, treeLeaf);
                    OnCollectionChanged(NotifyCollectionChangedAction.Move, treeLeaf, intLoc, intOldLoc);
                    // The view event takes the new index then the old; the root event takes the
                    // old then the new.
                    treeItemRoot._FireChangeEvent(CollectionChangeAction.Moved, treeLeaf, intOldLoc, intLoc);
                }
                finally
                {
                    m_bRenaming = false;
                }
            }
        }

        private int _FindLocation(string strName)
        {
            // Compares the searched name with each item's Name under the same comparison that
            // orders the list.
            return m_lstItems.BinarySearch(strName, (name, item) => string.Compare(name, item.Name, m_stringComparison));
        }


        /// <summary>
        /// With bTryOrigional the bare name is tried first and numbering starts at 2, otherwise at
        /// 1. If "Folder" and "Folder 2" exist, the true form returns "Folder 3".
        /// </summary>
        private string _FindNextName(string strName, bool bTryOrigional)
        {
            string strFind;
            int loopCount;
            if (bTryOrigional)
            {
                loopCount = 2;
                strFind = strName;
            }
            else
            {
                loopCount = 1;
                strFind = string.Format("{0} {1}", strName, loopCount++);
            }
            while (Contains(strFind))
                strFind = string.Format("{0} {1}", strName, loopCount++);

            return strFind;
        }

        internal void _LeafOpening()
        {
            // Lets TreeLeafOpening handlers fill a leaf's children the first time they are read.
            var item = m_tlOwner._GetRootItem();
            item._FireLeafOpening(m_tlOwner, this);
        }

    }
}
