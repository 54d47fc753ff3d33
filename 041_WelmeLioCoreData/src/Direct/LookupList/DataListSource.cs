/*
 * Describes where a lookup list comes from: a named data source, a query with its command type,
 * and the code and name columns. DataListCollection reaches it through IDataListSourceInt. It
 * first calls CreateList to get an empty LookupItemCollection<T>, then calls LoadData to fill it.
 * The shorter constructors default to a text query and the columns Code and Name.
 */
using System.Data;
using WelmeLio.Core.Data.Direct.Access;
using WelmeLio.Core.Data.Direct.Extensions;
using WelmeLio.Core.Data.Direct.Interfaces;
using WelmeLio.Core.Data.Management;

namespace WelmeLio.Core.Data.Direct.LookupList;

public class DataListSource<T> : IDataListSourceInt, IDataListSource
{
    private readonly string _strDataSource = string.Empty;
    private readonly string _strQuery = string.Empty;
    private readonly CommandType _ctQueryType = CommandType.Text;
    private readonly string _strCodeColumn = string.Empty;
    private readonly string _strNameColumn = string.Empty;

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
        // The data source is looked up by name in DataDirector.Current each time data loads, not
        // when the object is built. The executor is disposed once filling ends.
        DataSource srcEvents = DataDirector.Current.Sources[_strDataSource];
        using (CommandExecutor staEvents = new(srcEvents, _strQuery, _ctQueryType))
        {
            // The cast requires the collection made by CreateList for the same T.
            CommandToLookupList.FillFromCommand((LookupItemCollection<T>)lookupItemCollection, staEvents, _strCodeColumn, _strNameColumn);
        }
    }
}
