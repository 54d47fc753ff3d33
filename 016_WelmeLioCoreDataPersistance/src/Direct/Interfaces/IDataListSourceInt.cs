/*
 * Internal list source that creates a lookup collection and fills it.
 */
namespace WelmeLio.Core.Data.Direct.Interfaces
{
  internal interface IDataListSourceInt : IDataListSource
  {
    ILookupItemCollection CreateList();
    void LoadData(ILookupItemCollection lookupItemCollection);
  }
}
