/*
 * Holds the ordered children of one tree node and keeps the root's flat ID map and its change
 * events in step with them. Add and the delete methods first find the root by walking up from the
 * owner node, then update the local list, the root map and the listeners. A delete first clears
 * the child's own subtree through its child collection. The root's delete depth counter makes only
 * the outermost delete of a cascade raise its pair of events, so removing a subtree gives one
 * notification pair and not one per descendant.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Interfaces;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;


namespace WelmeLio.Core.Collections.TreeKeyed
{
   /// <summary>
   /// Children of one keyed node in the order added; each ID appears once.
   /// </summary>
   public class TreeLeafCollection<TID, TItem> : IEnumerable<TreeLeaf<TID, TItem>>
      where TItem : IIdenifiable<TID>
   {
      /// <summary>
      /// Children in insertion order; finding one by ID here is a linear scan, while the root keeps
      /// the map used for lookups across the whole tree.
      /// </summary>
      private readonly List<TreeLeaf<TID, TItem>> _lstItems = new List<TreeLeaf<TID, TItem>>();
      /// <summary>
      /// The node these children belong to; each child's Parent is read through it, and the root is
      /// reached by walking up from it.
      /// </summary>
      private readonly TreeLeaf<TID, TItem> _tlOwner;

      internal TreeLeafCollection(TreeLeaf<TID, TItem> flOwner)
      {
         _tlOwner = flOwner;
      }

      internal TreeLeaf<TID, TItem> Owner
      {
         get { return (_tlOwner); }
      }

      /// <summary>
      /// The child with the ID, or null.
      /// </summary>
      public TreeLeaf<TID, TItem> this[TID tID]
      {
         get { return (Find(tID)); }
      }

      /// <summary>
      /// Adds a child for the item; an item whose ID is already a child gives the existing child.
      /// </summary>
      public TreeLeaf<TID, TItem> Add(TItem tItem)
      {
         TreeLeaf<TID, TItem> flAdded;

         flAdded = Find(tItem.ID);
         if (flAdded == null)
         {
            TreeRoot<TID, TItem> treeRoot;

            // _ItemMapAdd throws when the ID is already used anywhere in the tree, so an ID is
            // unique across the tree and not only among siblings.
            treeRoot = _tlOwner._GetRootItem();
            flAdded = new TreeLeaf<TID, TItem>(this, tItem);
            _lstItems.Add(flAdded);
            treeRoot._ItemMapAdd(flAdded);
            // The event names the parent node and the new child's ID, not the new child node.
            treeRoot._FireChangeEvent(CollectionChangeAction.Added, _tlOwner, tItem.ID);
         }

         return (flAdded);
      }

      public TreeLeaf<TID, TItem> Find(TID tID)
      {
         int intIndex = IndexOf(tID);

         if (intIndex >= 0)
            return _lstItems[intIndex];

         return (null);
      }

      public int IndexOf(TID tID)
      {
         // Uses the default equality of TID; -1 means no child has that ID.
         return _lstItems.FindIndex(leaf => EqualityComparer<TID>.Default.Equals(leaf.ID, tID));
      }

      public void Delete(TID tID)
      {
         int intIndex;

         intIndex = IndexOf(tID);
         if (intIndex != -1)
            DeleteAt(intIndex);
      }

      public void DeleteAt(int intIndex)
      {
         TreeRoot<TID, TItem> treeRoot;
         TreeLeaf<TID, TItem> leafDelete;
         TID tID;

         treeRoot = _tlOwner._GetRootItem();
         leafDelete = _lstItems[intIndex];
         tID = leafDelete.ID;

         // Removing is raised while the child is still in place so listeners can read it; only
         // the outermost delete raises Removing and Removed.
         bool bOuter = treeRoot._StartDelete();
         if (bOuter)
            treeRoot._FireChangeEvent(CollectionChangeAction.Removing, _tlOwner, tID);

         // Descendants are removed first while their items are still set; their nested deletes run
         // at a depth above one, so they raise no events of their own.
         leafDelete.Children.DeleteAll();
         // The map entry must go before _Unlink, because after it HasItem is false and
         // _ItemMapRemove would skip the node, leaving a stale entry.
         treeRoot._ItemMapRemove(leafDelete);
         leafDelete._Unlink();
         // The event below uses tID read earlier, since the unlinked leaf now reports the default
         // ID.
         _lstItems.RemoveAt(intIndex);

         if (treeRoot._EndDelete())
            treeRoot._FireChangeEvent(CollectionChangeAction.Removed, _tlOwner, tID);
      }

      public void DeleteAll()
      {
         TreeRoot<TID, TItem> treeRoot;

         // An empty collection returns at once, raising neither Reseting nor Reset.
         if (_lstItems.Count == 0)
            return;

         treeRoot = _tlOwner._GetRootItem();

         // Reset events carry the default ID because they cover every child of the owner.
         if (treeRoot._StartDelete())
            treeRoot._FireChangeEvent(CollectionChangeAction.Reseting, _tlOwner, default(TID));

         // Every subtree is cleared and unmapped during the loop, and the list is cleared only
         // after it, since removing items inside foreach would make the enumerator throw.
         foreach (TreeLeaf<TID, TItem> flStep in _lstItems)
         {
            flStep.Children.DeleteAll();
            treeRoot._ItemMapRemove(flStep);
            flStep._Unlink();
         }

         _lstItems.Clear();

         if (treeRoot._EndDelete())
            treeRoot._FireChangeEvent(CollectionChangeAction.Reset, _tlOwner, default(TID));
      }

      /// <summary>
      /// Enumerates the live list, so adding or deleting children while enumerating makes the
      /// enumerator throw.
      /// </summary>
      public IEnumerator<TreeLeaf<TID, TItem>> GetEnumerator()
      {
         return (_lstItems.GetEnumerator());
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return (_lstItems.GetEnumerator());
      }
   }
}
