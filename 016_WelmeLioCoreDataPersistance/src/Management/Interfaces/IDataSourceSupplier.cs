/*
 * Looks up a DataSource by name, passed as a string.
 */
namespace WelmeLio.Core.Data.Management.Interfaces
{
  public interface IDataSourceSupplier
  {
    DataSource GetDataSource(string strName);
  }
}
