/*
 * Public contract for an item whose editing state can be read and set.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  public interface IEditableItem
  {
    bool IsEditing { get; set; }
  }
}
