using System;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.TreeKeyed.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;


namespace WelmeLio.Core.Collections.TreeKeyed
{
   /// <summary>
   /// The root of a keyed tree; it indexes every node by its item's ID and nests delete
   /// notifications.
   /// </summary>
   public class TreeRoot<TID, TItem> : TreeLeaf<TID, TItem>
      where TItem : IIdenifiable<TID>
   {
      private readonly Dictionary<TID, TreeLeaf<TID, TItem>> _dictFlatStore = new Dictionary<TID, TreeLeaf<TID, TItem>>();
      private int _intDeleteDepth;

      public TreeRoot()
      {}

      /// <summary>
      /// The node anywhere in the tree whose item has the ID, or null; the default ID gives the root.
      /// </summary>
      public TreeLeaf<TID, TItem> LocateItem(TID tID)
      {
         TreeLeaf<TID, TItem> flLookup = null;

         if (Object.Equals(tID, default(TID)))
            return this;

         _dictFlatStore.TryGetValue(tID, out flLookup);

         return (flLookup);
      }

      public event TreeChangeEventDelegate<TID, TItem> TreeChanged
      {
         add { _eventTreeChanged += value; }
         remove { _eventTreeChanged -= value; }
      }

      private event TreeChangeEventDelegate<TID, TItem> _eventTreeChanged;

      internal bool _StartDelete()
      {
         _intDeleteDepth++;

         // True only for the outermost start, so only the top-level call raises events.
         return (_intDeleteDepth == 1);
      }

      internal bool _EndDelete()
      {
         _intDeleteDepth--;
         if (_intDeleteDepth < 0)
            throw new ApplicationException("Start and end delete calls uneven.");

         return (_intDeleteDepth == 0);
      }

      internal void _ItemMapAdd(TreeLeaf<TID, TItem> treeLeafOwner)
      {
         // Throws on an ID already in the tree under another node.
         if (treeLeafOwner.HasItem)
            _dictFlatStore.Add(treeLeafOwner.ID, treeLeafOwner);
      }

      internal void _ItemMapRemove(TreeLeaf<TID, TItem> treeLeafOwner)
      {
         if (treeLeafOwner.HasItem)
            _dictFlatStore.Remove(treeLeafOwner.ID);
      }

      internal void _FireChangeEvent(CollectionChangeAction changeAction, TreeLeaf<TID, TItem> treeLeafParent, TID tIndex)
      {
         if (_eventTreeChanged != null)
            _eventTreeChanged(this, new TreeChangeEventEventArgs<TID, TItem>(changeAction, treeLeafParent, tIndex));
      }
   }
}
