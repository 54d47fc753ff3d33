/*
 * Immutable event data for TreeChanged that gives the kind of collection change, the node involved
 * and up to two positions. Each constructor fills in only the values it is given and stores -1 for
 * any index left out. As a result, OldIndex is -1 unless the four-argument constructor is used,
 * and Index is -1 when the two-argument constructor is used.
 */
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Tree.Record.Interface;
using System;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events;

public class BoundTreeSyncChangeEventArgs<TID, TModel> where TModel : ITreeItem<TID>
{
   private readonly CollectionChangeAction _collectionChangeAction;
   private readonly BoundTreeLeafSync<TID, TModel> _treeLeaf;
   private readonly int _intOldIndex;
   private readonly int _intIndex;

   public BoundTreeSyncChangeEventArgs(CollectionChangeAction collectionChangeAction, BoundTreeLeafSync<TID, TModel> treeLeafParent)
   {
      _collectionChangeAction = collectionChangeAction;
      _treeLeaf = treeLeafParent;
      _intOldIndex = -1;
      _intIndex = -1;
   }
   public BoundTreeSyncChangeEventArgs(CollectionChangeAction collectionChangeAction, BoundTreeLeafSync<TID, TModel> treeLeaf, int intIndex)
   {
      _collectionChangeAction = collectionChangeAction;
      _treeLeaf = treeLeaf;
      _intOldIndex = -1;
      _intIndex = intIndex;
   }
   public BoundTreeSyncChangeEventArgs(CollectionChangeAction collectionChangeAction, BoundTreeLeafSync<TID, TModel> treeLeaf, int intOldIndex, int intIndex)
   {
      _collectionChangeAction = collectionChangeAction;
      _treeLeaf = treeLeaf;
      _intOldIndex = intOldIndex;
      _intIndex = intIndex;
   }

   public CollectionChangeAction ChangeAction => _collectionChangeAction;
   public BoundTreeLeafSync<TID, TModel> Item => _treeLeaf;
   public int OldIndex => _intOldIndex;
   public int Index => _intIndex;
}
