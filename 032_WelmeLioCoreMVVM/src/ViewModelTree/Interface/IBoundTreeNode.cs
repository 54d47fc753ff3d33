/*
 * Untyped view of a tree node that exposes its model as an object plus a name.
 */
namespace WelmeLio.Core.MVVM.ViewModelTree.Interface
{
  public interface IBoundTreeNode
  {
    object Model { get; }
    string Name { get; }
  }
}
