/*
 * Adds file-level operations, named by file path, to the data object factory: create with an
 * overwrite flag, repair, and compact.
 */
namespace WelmeLio.Core.Data.Dialect.Interface
{
  public interface IDataFileFactory : IDataObjectFactory
  {
    bool CreateDatabaseFile(string strFileName, bool bOverwrite);
    void RepairDatabaseFile(string strFileName);
    void CompactDatabaseFile(string strFileName);
  }
}
