/*
 * Typed editable node keyed by TID that hides the untyped Model with a TModel one and holds its
 * children in a sync leaf collection.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Interface
{
  public interface IBoundTreeNodeSync<TID, TModel> : IBoundTreeNodeSync, IEditableItem
    where TModel : ITreeItem<TID>
  {
    new TModel Model { get; }
    BoundTreeLeafCollectionSync<TID, TModel> Children { get; }
  }
}
