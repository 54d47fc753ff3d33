/*
 * Handler signature for node change events from a BoundTreeRoot whose models implement INamedItem.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
  public delegate void BoundTreeNodeChangeEventDelegate<TModel>(BoundTreeRoot<TModel> sender, BoundTreeNodeChangeEventArgs<TModel> args)
    where TModel : INamedItem;
}
