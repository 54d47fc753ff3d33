/*
 * Supplies lookup lists by running a query against a named data source. CreateList returns an
 * empty LookupItemCollection<T>. LoadData runs the stored query through a CommandExecutor on the
 * source found in DataDirector.Current.Sources, and CommandToLookupList fills the given collection
 * from the configured code and name columns. Both members are explicit interface implementations,
 * so they can be reached only through IDataListSourceInt.
 */
using System.Data;
using WelmeLio.Core.Data.Persistance.Direct.Access;
using WelmeLio.Core.Data.Persistance.Direct.Extensions;
using WelmeLio.Core.Data.Persistance.Direct.Interfaces;
using WelmeLio.Core.Data.Persistance.Management;

namespace WelmeLio.Core.Data.Persistance.Direct.LookupList
{
  /// <summary>
  /// Represents a generic implementation of IDataListSource that loads its
  /// items by running a query against a named data source.
  /// </summary>
  public class DataListSource<T> : IDataListSourceInt, IDataListSource
  {
    private readonly string _strDataSource = string.Empty;
    private readonly string _strQuery = string.Empty;
    private CommandType _ctQueryType = CommandType.Text;
    private readonly string _strCodeColumn = string.Empty;
    private readonly string _strNameColumn = string.Empty;

    /// <summary>
    /// Defaults to a text command that reads the columns "Code" and "Name".
    /// </summary>
    public DataListSource(string strDataSource, string strQuery) : this(strDataSource, strQuery, CommandType.Text, "Code", "Name")
    {
    }

    public DataListSource(string strDataSource, string strQuery, CommandType ctQueryType) : this(strDataSource, strQuery, ctQueryType, "Code", "Name")
    {
    }

    public DataListSource(string strDataSource, string strQuery, CommandType ctQueryType, string strCodeColumn, string strNameColumn)
    {
      _strDataSource = strDataSource;
      _strQuery = strQuery;
      _ctQueryType = ctQueryType;
      _strCodeColumn = strCodeColumn;
      _strNameColumn = strNameColumn;
    }

    ILookupItemCollection IDataListSourceInt.CreateList()
    {
      return new LookupItemCollection<T>();
    }

    void IDataListSourceInt.LoadData(ILookupItemCollection lookupItemCollection)
    {
      // The source is looked up by name each time data is loaded, not at construction; the
      // executor is disposed once the fill finishes.
      using (CommandExecutor dbCmd = new CommandExecutor(DataDirector.Current.Sources[_strDataSource], _strQuery, _ctQueryType))
      {
        // The collection must be a LookupItemCollection<T> with the same T, such as the one
        // CreateList returns, or the cast throws.
        CommandToLookupList.FillFromCommand<T>((LookupItemCollection<T>)lookupItemCollection, dbCmd, _strCodeColumn, _strNameColumn);
      }
    }
  }
}
