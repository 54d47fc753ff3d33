using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Persistance.Dialect.Common;
using WelmeLio.Core.Data.Persistance.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// Class definition for a SQLite specific Factory.
    /// </summary>
    public class SQLiteDataObjectFactory : IDataFileFactory, IDataObjectFactory
    {
        /// <summary>
        /// Stateless helpers shared by every connection this factory builds; the formatters get
        /// this factory so they can reach its dialect and type converter.
        /// </summary>
        private readonly SQLiteDialect _dialect = new SQLiteDialect();
        private readonly FormatterField _formatterField;
        private readonly FormatterValue _formatterValue;
        private readonly SQLiteTypeConverter _typeConverter = new SQLiteTypeConverter();

        public SQLiteDataObjectFactory()
        {
            _formatterField = new FormatterField(this);
            _formatterValue = new FormatterValue(this);
        }
        
        public bool TraceSQL { get; set; }
        public QueryDialect Dialect => _dialect;
        IFormatterField IDataObjectFactory.FormatterField => _formatterField;
        public FormatterField FormatterField => _formatterField;
        IFormatterValue IDataObjectFactory.FormatterValue => _formatterValue;
        public FormatterValue FormatterValue => _formatterValue;
        ITypeConverter IDataObjectFactory.TypeConverter => _typeConverter;
        public SQLiteTypeConverter TypeConverter => _typeConverter;


        /// <summary>
        /// Creates an empty SQLite database.
        /// </summary>
        /// <param name="strFileName">The full path and name to the new SQLite file.</param>
        /// <param name="bOverwrite">Whether existing files should be overwritten.</param>
        /// <returns>True is successfully created or False is it already exists.</returns>
        public bool CreateDatabaseFile(string strFileName, bool bOverwrite)
        {
            // Stays false only when the file exists and overwriting was not requested; the
            // existing file is then left untouched.
            var bOK = false;
            var bExists = File.Exists(strFileName);

            if (bExists)
            {
                if (bOverwrite)
                {
                    // Deleting first is required because CreateFile would otherwise meet an
                    // existing file; a file locked by an open connection makes this throw.
                    File.Delete(strFileName);
                    bExists = false;
                }
            }

            if (!bExists)
            {
                // Creates a zero-byte file; SQLite writes the header on first use, so the file
                // stays empty until a connection writes to it.
                SQLiteConnection.CreateFile(strFileName);
                bOK = true;
            }

            return bOK;
        }

        /// <summary>
        /// Repairing is not supported for SQLite files; this does nothing.
        /// </summary>
        /// <param name="strFileName"></param>
        public void RepairDatabaseFile(string strFileName)
        {
        }

        /// <summary>
        /// Performs a a focused 'clean-up' of a SQLite file.
        /// </summary>
        /// <param name="strFileName">The full path and name to the SQLite file.</param>
        public void CompactDatabaseFile(string strFileName)
        {
            // The name is wrapped in quotes so paths with semicolons or spaces still parse as one
            // Data Source value.
            using (var oConnection =
                new SQLiteConnection("Data Source=\"" + strFileName + "\";Version=3;Compress=True;"))
            {
                oConnection.Open();
                // VACUUM rebuilds the whole file and needs free disk space about the size of the
                // database; it fails if another connection holds an open transaction.
                using (var oSqlCommand = new SQLiteCommand("VACUUM", oConnection))
                {
                    oSqlCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Create a DBConnection to a  SQLite database file.
        /// </summary>
        /// <param name="strFileName">The full path and name of the SQLite file.</param>
        /// <returns>An initialised SQLiteConnection.</returns>
        public IDbConnection CreateConnection(string strFileName)
        {
            var sb = new SQLiteConnectionStringBuilder();
            // Both timeouts are in seconds for System.Data.SQLite, so a locked database can stall
            // a command for up to 1000 seconds before failing.
            sb.DefaultTimeout = 1000;
            sb.BusyTimeout = 1000;
            sb.DataSource = strFileName;
            sb.Version = 3;
            // WAL lets readers run alongside one writer, and it stays set in the file, so later
            // connections also see WAL.
            sb.JournalMode = SQLiteJournalModeEnum.Wal;
            return new SQLiteConnection(sb.ConnectionString);
        }

        /// <summary>
        /// Constructs a the SQLite implementation of an IDbCommand object.
        /// </summary>
        /// <returns>An instance of SQLiteCommand</returns>
        public IDbCommand CreateCommand()
        {
            return new SQLiteCommand();
        }

        public IDbDataParameter CreateParameter(string strName)
        {
            var param = new SQLiteParameter();
            param.ParameterName = strName;
            return param;
        }
        
        public IDbDataParameter CreateParameter(string strName, FieldType ftType)
        {
            // The declared DbType comes from the converter, so FieldType values it cannot map
            // decide what this call does.
            return new SQLiteParameter(strName, _typeConverter.ConvertType(ftType));
        }

        public IDbDataAdapter CreateAdapter()
        {
            return new SQLiteDataAdapter();
        }

        /// <summary>
        /// Create a command object.
        /// </summary>
        /// <returns>The IDbCommand object.</returns>
        public IDbCommand CreateIdentityCommand()
        {
            // No connection is attached here; the caller must set one, and it must be the same
            // connection that did the insert, since last_insert_rowid is per connection.
            return new SQLiteCommand("SELECT last_insert_rowid()");
        }
    }
}
