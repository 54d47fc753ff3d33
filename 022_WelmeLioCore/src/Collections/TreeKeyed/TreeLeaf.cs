using System;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Interfaces;


namespace WelmeLio.Core.Collections.TreeKeyed
{
   /// <summary>
   /// A keyed node. The root has no owner collection and no item; every other node wraps one item
   /// and is addressed by the item's ID within its parent's collection.
   /// </summary>
   public class TreeLeaf<TID, TItem>
      where TItem : IIdenifiable<TID>
   {
      private TreeLeafCollection<TID, TItem> _tlcOwner;
      private TItem _itemWrap;
      private TreeLeafCollection<TID, TItem> _tlcChildren;

      protected TreeLeaf()
      {
         _tlcOwner = null;
         _itemWrap = default(TItem);
      }

      internal TreeLeaf(TreeLeafCollection<TID, TItem> flcOwner, TItem itemWrap)
      {
         _tlcOwner = flcOwner;
         _itemWrap = itemWrap;
      }

      public TID ID
      {
         // A node with no item (the root) has the default ID.
         get { return (HasItem ? _itemWrap.ID : default(TID)); }
      }

      public TItem Item
      {
         get { return (_itemWrap); }
      }

      public bool HasItem
      {
         get { return (Object.Equals(_itemWrap, default(TItem)) == false); }
      }

      public TreeLeaf<TID, TItem> Parent
      {
         get
         {
            if (_tlcOwner == null)
               return null;

            return _tlcOwner.Owner;
         }
      }

      public TreeLeafCollection<TID, TItem> Children
      {
         // Children are created on first access.
         get
         {
            if (_tlcChildren == null)
               _tlcChildren = new TreeLeafCollection<TID, TItem>(this);

            return _tlcChildren;
         }
      }

      /// <summary>
      /// The ancestor directly below the root that this node descends from; a node directly below
      /// the root (and the root itself) gives itself.
      /// </summary>
      public TreeLeaf<TID, TItem> RootLeaf
      {
         get
         {
            TreeLeaf<TID, TItem> flTemp = this;

            while (flTemp.Parent != null && (flTemp.Parent is TreeRoot<TID, TItem>) == false)
               flTemp = flTemp.Parent;

            return (flTemp);
         }
      }

      /// <summary>
      /// Depth-first, parents before children; this node itself first when bIncludeSelf is set.
      /// </summary>
      public IEnumerable<TreeLeaf<TID, TItem>> AllSubItems(bool bIncludeSelf)
      {
         if (bIncludeSelf)
            yield return (this);

         if (_tlcChildren != null)
         {
            foreach (TreeLeaf<TID, TItem> flChild in _tlcChildren)
            {
               foreach (TreeLeaf<TID, TItem> flSub in flChild.AllSubItems(true))
                  yield return (flSub);
            }
         }
      }

      internal void _Unlink()
      {
         // Drops the item without touching the root map; callers remove the map entry first.
         _itemWrap = default(TItem);
         _tlcOwner = null;
      }

      internal TreeRoot<TID, TItem> _GetRootItem()
      {
         TreeLeaf<TID, TItem> flTemp;

         flTemp = this;
         // Returns null for a detached node, which has no root.
         while (flTemp != null && (flTemp is TreeRoot<TID, TItem>) == false)
            flTemp = flTemp.Parent;

         return (flTemp as TreeRoot<TID, TItem>);
      }
   }
}
