/*
 * Handler signature for node change events from a BoundTreeRootSync whose models implement
 * ITreeItem keyed by TID.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  public delegate void BoundTreeNodeSyncChangeEventDelegate<TID, TModel>(BoundTreeRootSync<TID, TModel> sender, BoundTreeNodeSyncChangeEventArgs<TID, TModel> args) 
    where TModel : ITreeItem<TID>;
}
