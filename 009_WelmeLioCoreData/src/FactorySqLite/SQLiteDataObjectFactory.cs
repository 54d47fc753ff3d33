namespace WelmeLio.Core.Data.FactorySqLite
{
    /// <summary>
    /// Provides the components required to work with a SQLite database.
    /// </summary>
    using global::System;
    using global::System.Data;
    using global::System.Data.SQLite;
    using global::WelmeLio.Core.Data.Dialect.Common;
    using global::WelmeLio.Core.Data.Dialect.Interface;
    using global::WelmeLio.Core.Data.Schema.Shared;
    using System.IO;
    using global::Dapper;
    using global::WelmeLio.Core.Data.FactorySqLite.TypeHandler;

    /// <summary>
    /// This type supports the .NET Framework infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public class SQLiteDataObjectFactory : IDataFileFactory, IDataObjectFactory
    {
        /// <summary>
        /// Runs once per AppDomain before first use, so Dapper's global type map is changed for
        /// every caller in the process, not just this factory.
        /// </summary>
        static SQLiteDataObjectFactory()
        {
            // Removing the built-in mapping first makes Dapper route string, Guid, DateTime and
            // DateTimeOffset through the custom handlers below instead of its default conversion.
            SqlMapper.RemoveTypeMap(typeof(string));
            SqlMapper.AddTypeHandler(new SQLiteStringHandler());
            SqlMapper.RemoveTypeMap(typeof(Guid));
            SqlMapper.AddTypeHandler(new SQLiteGuidHandler());
            SqlMapper.RemoveTypeMap(typeof(DateTime));
            SqlMapper.AddTypeHandler(new SQLiteDateTimeHandler());
            SqlMapper.RemoveTypeMap(typeof(DateTimeOffset));
            SqlMapper.AddTypeHandler(new SQLiteDateTimeOffsetHandler());

            // int has no RemoveTypeMap call before its handler, unlike the four types above.
            SqlMapper.AddTypeHandler(new SQLiteInt32Handler());

        }
        readonly SQLiteDialect _dialect = new SQLiteDialect();
        readonly SQLiteTypeConverter _typeConverter = new SQLiteTypeConverter();
        /// <summary>
        /// Assigned in the constructor because the formatters take this factory, which a field
        /// initializer cannot reference.
        /// </summary>
        readonly FormatterField _formatterField = null;
        readonly FormatterValue _formatterValue = null;

        /// <summary>
        /// This type supports the .NET Framework infrastructure and is not intended to be used directly from your code.
        /// </summary>
        public SQLiteDataObjectFactory()
        {
            _formatterField = new FormatterField(this);
            _formatterValue = new FormatterValue(this);
        }

        /// <summary>
        /// Gets or sets the TraceSQL flag.
        /// </summary>
        public bool TraceSQL { get; set; }

        /// <summary>
        /// Gets the query dialect for this data factory.
        /// </summary>
        /// <returns>
        /// A <see cref="WelmeLio.Core.Data.Dialect.Common.QueryDialect"/> for this data factory.
        /// </returns>
        public QueryDialect Dialect => _dialect;

        /// <summary>
        /// Gets the formatter for field names.
        /// </summary>
        /// <returns>An <see cref="IFormatterField"/> object for formatting field names.</returns>
        IFormatterField IDataObjectFactory.FormatterField => _formatterField;

        public FormatterField FormatterField => _formatterField;

        /// <summary>
        /// Gets the formatter for property values used in generating SQL commands.
        /// </summary>
        /// <returns>An <see cref="IFormatterValue"/> object for formatting field names.</returns>
        IFormatterValue IDataObjectFactory.FormatterValue => _formatterValue;

        public FormatterValue FormatterValue => _formatterValue;


        /// <summary>
        /// Gets the SQLite Data converter to be used when interacting with the DataFactory.
        /// </summary>
        /// <returns>A <see cref="ITypeConverter"/> that contains converter for the DataFactory.</returns>
        ITypeConverter IDataObjectFactory.TypeConverter => _typeConverter;
        public SQLiteTypeConverter TypeConverter => _typeConverter;

        /// <summary>
        /// Creates a new database file.
        /// </summary>
        /// <param name="strFileName">The filename for the new database.</param>
        /// <param name="bOverwrite">Set true if any existing database is overwritten, false otherwise.</param>
        /// <returns>Returns true if the file could be created, otherwise false.</returns>
        public bool CreateDatabaseFile(string strFileName, bool bOverwrite)
        {
            // Returns false when the file exists and bOverwrite is false; the existing file is
            // left untouched.
            var bSuccess = false;
            var bFileExists = File.Exists(strFileName);
            if (bFileExists)
            {
                if (bOverwrite)
                {
                    // Deleting first means a failure in CreateFile afterwards leaves no file at
                    // all.
                    File.Delete(strFileName);
                    bFileExists = false;
                }
            }
            if (!bFileExists)
            {
                // Create the file.
                SQLiteConnection.CreateFile(strFileName);
                bSuccess = true;
            }
            return bSuccess;
        }
        public void RepairDatabaseFile(string strFileName)
        {
            
        }


        /// <summary>
        /// Compacts the database file.
        /// </summary>
        /// <remarks>
        /// Note: This can take a long time with large databases. In SQLite, the VACUUM command can be used to rebuild the database file,
        /// repacking it into a minimal amount of disk space.
        /// </remarks>
        /// <param name="strFileName">The filename for the database to be compacted.</param>
        public void CompactDatabaseFile(string strFileName)
        {
            // Run the VACUUM command on the database to reduce its size.
            using (var conn = new SQLiteConnection($"Data Source=\"{strFileName}\";Version=3;Compress=True;"))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("VACUUM", conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns a connection to the database.
        /// </summary>
        /// <param name="strFileName">The filename of the database.</param>
        /// <returns>Returns a reference to a connection for the database.</returns>
        public IDbConnection CreateConnection(string strFileName)
        {
            // Each call returns an unopened connection; the caller owns opening and disposing it.
            // WAL journal mode lets readers proceed while a writer holds the database.
            return new SQLiteConnection(new SQLiteConnectionStringBuilder()
            {
                DefaultTimeout = 1000, BusyTimeout = 1000, DataSource = strFileName, Version = 3, JournalMode = SQLiteJournalModeEnum.Wal
            }.ConnectionString);

        }


        /// <summary>
        /// Returns an empty command stub for SQLite.
        /// </summary>
        /// <returns>Returns a command.</returns>
        public IDbCommand CreateCommand()
        {
            return new SQLiteCommand();
        }

        /// <summary>
        /// Returns an empty parameter for SQLite.
        /// </summary>
        /// <returns>Returns a parameter.</returns>
        public IDbDataParameter CreateParameter(string strName)
        {
            return new SQLiteParameter() { ParameterName = strName };
        }

        /// <summary>
        /// The field type is mapped through the type converter, which throws for field types it has
        /// no DbType for.
        /// </summary>
        public IDbDataParameter CreateParameter(string strName, FieldType ftType)
        {
            return new SQLiteParameter(strName, _typeConverter.ConvertType(ftType));
        }

        /// <summary>
        /// Returns an empty adapter for SQLite.
        /// </summary>
        /// <returns>Returns an adapter.</returns>
        public IDbDataAdapter CreateAdapter()
        {
            return new SQLiteDataAdapter();
        }

        /// <summary>
        /// last_insert_rowid is per connection, so the caller must attach this command to the same
        /// connection that ran the insert.
        /// </summary>
        public IDbCommand CreateIdentityCommand()
        {
            return new SQLiteCommand("SELECT last_insert_rowid()");
        }

    }
}
