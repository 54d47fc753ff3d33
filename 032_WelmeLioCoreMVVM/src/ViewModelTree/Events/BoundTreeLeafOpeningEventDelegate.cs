/*
 * Handler signature for leaf-opening events from a BoundTreeRoot whose models implement
 * INamedItem.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
  public delegate void BoundTreeLeafOpeningEventDelegate<TModel>(BoundTreeRoot<TModel> sender, BoundTreeLeafOpeningEventArgs<TModel> args)
    where TModel : INamedItem;
}
