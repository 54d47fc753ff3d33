/*
 * Read-only data for a named tree's TreeChanged event: the change kind, the leaf whose child list
 * changed, and the child position. TreeRoot._FireChangeEvent builds one for each reported change.
 */
using System;

using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;


namespace WelmeLio.Core.Collections.TreeNamed.Events
{
   public class TreeChangeEventEventArgs<TItem>
   {
      private readonly CollectionChangeAction _collectionChangeAction;
      private readonly TreeLeaf<TItem> _treeLeafParent;
      private readonly int _intIndex;

      public TreeChangeEventEventArgs(CollectionChangeAction collectionChangeAction, TreeLeaf<TItem> treeLeafParent, int intIndex)
      {
         _collectionChangeAction = collectionChangeAction;
         _treeLeafParent = treeLeafParent;
         _intIndex = intIndex;
      }

      public CollectionChangeAction ChangeAction
      {
         get { return (_collectionChangeAction); }
      }

      public TreeLeaf<TItem> Parent
      {
         get { return (_treeLeafParent); }
      }

      /// <summary>
      /// This is -1 for Reseting and Reset, which cover a whole child list. For Moved it is the new
      /// position; the old one is not carried here.
      /// </summary>
      public int Index
      {
         get { return (_intIndex); }
      }
   }
}
