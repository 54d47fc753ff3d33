/*
 * Supplies the SQL Server flavour of IDataObjectFactory: connections, commands, adapters and
 * parameters from System.Data.SqlClient, plus the dialect, type converter and field and value
 * formatters. The formatters receive the factory itself. Each of those three services is exposed
 * twice, explicitly through the interface typed as the interface and publicly with its concrete
 * type, and both return the same instance.
 */
using System.Data;
using System.Data.SqlClient;
using WelmeLio.Core.Data.Dialect.Common;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Shared;

#pragma warning disable IDE0130

namespace WelmeLio.Core.Data.FactorySql
{
    public class SqlDataObjectFactory : IDataObjectFactory
    {
        private readonly SqlServerDialect _dialect = new();
        private readonly SqlTypeConverter _typeConverter = new();
        private readonly FormatterField _formatterField;
        private readonly FormatterValue _formatterValue;

        /// <summary>
        /// Field initializers have already created the dialect and converter by the time the
        /// formatters are built here with a reference to this factory.
        /// </summary>
        public SqlDataObjectFactory()
        {
            _formatterField = new FormatterField(this);
            _formatterValue = new FormatterValue(this);
        }

        public bool TraceSQL
        {
            get; set;
        }

        public QueryDialect Dialect
        {
            get { return _dialect; }
        }

        // Interface explicit implementation
        IFormatterField IDataObjectFactory.FormatterField
        {
            get { return _formatterField; }
        }
        // Public implementation
        public FormatterField FormatterField
        {
            get { return _formatterField; }
        }

        // Interface explicit implementation
        IFormatterValue IDataObjectFactory.FormatterValue
        {
            get { return _formatterValue; }
        }
        // Public implementation
        public FormatterValue FormatterValue
        {
            get { return _formatterValue; }
        }

        // Interface explicit implementation
        ITypeConverter IDataObjectFactory.TypeConverter
        {
            get { return _typeConverter; }
        }
        // Public implementation
        public SqlTypeConverter TypeConverter
        {
            get { return _typeConverter; }
        }

        /// <summary>
        /// The argument is handed to SqlConnection unchanged as its connection string, and the
        /// connection is not opened.
        /// </summary>
        public IDbConnection CreateConnection(string strFileName)
        {
            return new SqlConnection(strFileName);
        }

        public IDbDataParameter CreateParameter(string strName)
        {
            return new SqlParameter { ParameterName = strName };
        }

        /// <summary>
        /// The FieldType goes through SqlTypeConverter, which throws ArgumentOutOfRangeException
        /// for types it cannot map.
        /// </summary>
        public IDbDataParameter CreateParameter(string strName, FieldType ftType)
        {
            return new SqlParameter(strName, _typeConverter.ConvertType(ftType));
        }

        public IDbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        public IDbDataAdapter CreateAdapter()
        {
            return new SqlDataAdapter();
        }

        public IDbCommand CreateIdentityCommand()
        {
            return new SqlCommand("SELECT @@IDENTITY");
        }
    }
}
