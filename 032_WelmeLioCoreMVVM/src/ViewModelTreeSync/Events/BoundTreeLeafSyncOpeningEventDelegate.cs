/*
 * Handler signature for leaf-opening events from a BoundTreeRootSync whose models implement
 * ITreeItem keyed by TID.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  public delegate void BoundTreeLeafSyncOpeningEventDelegate<TID, TModel>(BoundTreeRootSync<TID, TModel> sender, BoundTreeLeafSyncOpeningEventArgs<TID, TModel> args) 
    where TModel : ITreeItem<TID>;
}
