/*
 * Bundles one provider's query dialect, field and value formatters and type converter with a SQL
 * trace switch. It also acts as the factory for ADO.NET connections, parameters, commands,
 * adapters and identity commands.
 */
using System.Data;
using WelmeLio.Core.Data.Dialect.Common;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Dialect.Interface
{
  public interface IDataObjectFactory
  {
    QueryDialect Dialect { get; }
    IFormatterField FormatterField { get; }
    IFormatterValue FormatterValue { get; }
    ITypeConverter TypeConverter { get; }
    bool TraceSQL { get; set; }

    /// <summary>
    /// The connection is created from a string parameter named as a file name.
    /// </summary>
    IDbConnection CreateConnection(string strFileName);
    IDbDataParameter CreateParameter(string strName);
    IDbDataParameter CreateParameter(string strName, FieldType ftType);
    IDbCommand CreateCommand();
    IDbDataAdapter CreateAdapter();
    IDbCommand CreateIdentityCommand();
  }
}
