/*
 * Handler signature for tree change events from a BoundTreeRootSync whose models implement
 * ITreeItem keyed by TID.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  public delegate void BoundTreeSyncChangeEventDelegate<TID, TModel>(BoundTreeRootSync<TID, TModel> sender, BoundTreeSyncChangeEventArgs<TID, TModel> args)
    where TModel : ITreeItem<TID>;
}
