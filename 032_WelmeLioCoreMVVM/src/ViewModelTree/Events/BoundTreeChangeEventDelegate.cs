/*
 * Handler signature for tree change events from a BoundTreeRoot whose models implement INamedItem.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
  public delegate void BoundTreeChangeEventDelegate<TModel>(BoundTreeRoot<TModel> sender, BoundTreeChangeEventArgs<TModel> args) 
    where TModel : INamedItem;
}
