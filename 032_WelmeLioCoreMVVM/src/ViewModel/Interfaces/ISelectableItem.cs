/*
 * Public contract for an item whose selected state can be read and set.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
    public interface ISelectableItem
  {
    bool IsSelected { get; set; }
  }
}
