/*
 * Tops a named tree and owns the state shared by every leaf under it: a map from item to the leaf
 * holding it, a nested-delete counter and the TreeChanged event. Leaves and collections reach the
 * root through _GetRootItem. They call its internal methods to keep the map current, to bracket
 * deletes so only the outermost one raises events, and to report each change. LocateItem answers
 * item-to-leaf lookups through the map.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.Collections.TreeNamed.Events;


namespace WelmeLio.Core.Collections.TreeNamed
{
   public class TreeRoot<TItem> : TreeLeaf<TItem>
   {
      /// <summary>
      /// Keys use the comparer given to the constructor, which decides when two items count as the
      /// same key. Leaves whose item is default are never stored.
      /// </summary>
      private readonly Dictionary<TItem, TreeLeaf<TItem>> _dictFlatStore;
      private int _intDeleteDepth;

      public TreeRoot(string strRootName)
         : this(strRootName, ReferenceComparer<TItem>.Default)
      {}

      public TreeRoot(string strRootName, IEqualityComparer<TItem> equalityComparer)
         : base(strRootName)
      {
         _dictFlatStore = new Dictionary<TItem, TreeLeaf<TItem>>(equalityComparer);
      }

      public TreeLeaf<TItem> LocateItem(TItem tItem)
      {
         return (_ResolveItem(tItem));
      }

      public event TreeChangeEventDelegate<TItem> TreeChanged
      {
         add { _eventTreeChanged += value; }
         remove { _eventTreeChanged -= value; }
      }

      /// <summary>
      /// A default item, such as null, resolves to the root itself. Any other item resolves to its
      /// mapped leaf, or to null when no leaf holds it.
      /// </summary>
      internal TreeLeaf<TItem> _ResolveItem(TItem tID)
      {
         if (Object.Equals(tID, default(TItem)))
            return this;

         return ResolveItem(tID);
      }

      private TreeLeaf<TItem> ResolveItem(TItem tID)
      {
         TreeLeaf<TItem> flLookup = null;

         _dictFlatStore.TryGetValue(tID, out flLookup);

         return (flLookup);
      }

      /// <summary>
      /// Deleting a leaf with one child: the outer DeleteAt raises the depth to 1 (true, Removing
      /// fires) and the child's DeleteAll to 2 (false). The ends go from 2 to 1 (false), then from
      /// 1 to 0 (true, Removed fires).
      /// </summary>
      internal bool _StartDelete()
      {
         _intDeleteDepth++;

         return (_intDeleteDepth == 1);
      }

      internal bool _EndDelete()
      {
         _intDeleteDepth--;
         if (_intDeleteDepth < 0)
            throw new ApplicationException("Start and end delete calls uneven.");

         return (_intDeleteDepth == 0);
      }

      /// <summary>
      /// Dictionary.Add throws if the item is already mapped, so one item can belong to only one
      /// leaf per tree.
      /// </summary>
      internal void _ItemMapAdd(TreeLeaf<TItem> treeLeafOwner)
      {
         if (treeLeafOwner.HasItem)
            _dictFlatStore.Add(treeLeafOwner.Item, treeLeafOwner);
      }

      internal void _ItemMapRemove(TreeLeaf<TItem> treeLeafOwner)
      {
         if (treeLeafOwner.HasItem)
            _dictFlatStore.Remove(treeLeafOwner.Item);
      }

      private event TreeChangeEventDelegate<TItem> _eventTreeChanged;

      /// <summary>
      /// Handlers run synchronously, inside the collection operation that caused the change.
      /// </summary>
      internal void _FireChangeEvent(CollectionChangeAction changeAction, TreeLeaf<TItem> treeLeafParent, int intIndex)
      {
         if (_eventTreeChanged != null)
         {
            TreeChangeEventEventArgs<TItem> args;

            args = new TreeChangeEventEventArgs<TItem>(changeAction, treeLeafParent, intIndex);

            _eventTreeChanged(this, args);
         }
      }
   }
}
