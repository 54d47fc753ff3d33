/*
 * Untyped, editable tree node that exposes its model as an object plus a name.
 */
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Interface
{
  public interface IBoundTreeNodeSync : IEditableItem
  {
    object Model { get; }
    string Name { get; }
  }
}
