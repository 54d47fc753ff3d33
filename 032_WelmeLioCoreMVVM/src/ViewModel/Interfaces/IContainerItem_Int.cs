/*
 * Internal contract giving an item a settable, untyped reference to its owner.
 */
namespace WelmeLio.Core.MVVM.ViewModel.Interfaces
{
  internal interface IContainerItem_Int
  {
    object Owner { get; set; }
  }
}
