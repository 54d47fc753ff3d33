/*
 * Immutable event data naming one node for CurrentNodeChanged, BeginEdit and EndEdit; the node is
 * null when the selection is cleared.
 */
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events;

public class BoundTreeNodeSyncChangeEventArgs<TID, TModel> where TModel : ITreeItem<TID>
{
   private readonly BoundTreeLeafSync<TID, TModel> _tItem;

   public BoundTreeNodeSyncChangeEventArgs(BoundTreeLeafSync<TID, TModel> tItem)
   {
      _tItem = tItem;
   }

   public BoundTreeLeafSync<TID, TModel> Item => _tItem;
}
