/*
 * Contract for updating view items from untyped sequences of models to add and remove, or setting
 * those not in a sequence.
 */
using System.Collections;

namespace WelmeLio.Core.MVVM.Interface
{
  public interface IListCollectionSelect
  {
    void UpdateVirtualisedViewItems(IEnumerable enumModelAdd, IEnumerable enumModelRemove);
    void UpdateViewItemsNotIn(IEnumerable enumModel, bool bSet);
  }
}
