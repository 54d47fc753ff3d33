/*
 * Internal contract for an item that can raise notice that its editing state changed.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface IEditableItem_Int
  {
    void NotifyIsEditingChanged();
  }
}
