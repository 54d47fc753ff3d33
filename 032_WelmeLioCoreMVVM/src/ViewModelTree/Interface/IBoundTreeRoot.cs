/*
 * Root of a bound tree over INamedItem models: a typed node that also raises tree change and
 * leaf-opening events.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModelTree.Events;

namespace WelmeLio.Core.MVVM.ViewModelTree.Interface
{
  public interface IBoundTreeRoot<TModel> : IBoundTreeNode<TModel>
    where TModel : INamedItem
  {
    event BoundTreeChangeEventDelegate<TModel> TreeChanged;
    event BoundTreeLeafOpeningEventDelegate<TModel> TreeLeafOpening;
  }
}
