/*
 * Carries one change to a keyed tree: the kind of change, the leaf whose children changed, and a
 * position value. All three are fixed at construction and exposed read-only. The TItem constraint
 * ties it to the keyed tree types.
 */
using System;

using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;


namespace WelmeLio.Core.Collections.TreeKeyed.Events
{
   public class TreeChangeEventEventArgs<TID, TItem>
      where TItem : IIdenifiable<TID>
   {
      private readonly CollectionChangeAction _collectionChangeAction;
      private readonly TreeLeaf<TID, TItem> _treeLeafParent;
      /// <summary>
      /// Unlike the named tree's event data, the position here has the tree's key type TID instead
      /// of int.
      /// </summary>
      private readonly TID _intIndex;

      public TreeChangeEventEventArgs(CollectionChangeAction collectionChangeAction, TreeLeaf<TID, TItem> treeLeafParent, TID intIndex)
      {
         _collectionChangeAction = collectionChangeAction;
         _treeLeafParent = treeLeafParent;
         _intIndex = intIndex;
      }

      public CollectionChangeAction ChangeAction
      {
         get { return (_collectionChangeAction); }
      }

      public TreeLeaf<TID, TItem> Parent
      {
         get { return (_treeLeafParent); }
      }

      public TID Index
      {
         get { return (_intIndex); }
      }
   }
}
