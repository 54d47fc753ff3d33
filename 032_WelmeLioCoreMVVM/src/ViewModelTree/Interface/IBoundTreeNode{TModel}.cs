/*
 * Typed tree node that hides the untyped Model with a TModel one and exposes its children as a
 * leaf collection.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelTree.Interface
{
  public interface IBoundTreeNode<TModel> : IBoundTreeNode
    where TModel : INamedItem
  {
    new TModel Model { get; }
    BoundTreeLeafCollection<TModel> Children { get; }
  }
}
