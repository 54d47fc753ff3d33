/*
 * Wraps a SQLite database file in a scope connection that can be built only through OpenDataBase
 * or CreateDataBase. ExecuteCleanup and CheckIntegrity run their SQLite-specific statement first,
 * then defer to the base implementation. Both helpers open a fresh connection per statement from
 * Factory and ConnectString, and dispose it afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;

using WelmeLio.Core.Data.Persistance.Dialect.DataConnection;
using WelmeLio.Core.Data.Persistance.Exceptions;

namespace WelmeLio.Core.Data.FactorySQLite
{
    public class SQLiteScopeConnection : ScopeConnection<SQLiteDataObjectFactory>
    {
        /// <summary>
        /// Private, so the static builders are the only way in; they pass the file name as the
        /// connection value.
        /// </summary>
        private SQLiteScopeConnection(string strConnection) : base(strConnection) {}
        
        
        public override void ExecuteCleanup()
        {
            ExecuteCommand("VACUUM");
            base.ExecuteCleanup();
        }

        public override void CheckIntegrity()
        {
            var result = ExecuteScalar<string>("PRAGMA quick_check");
            // SQLite's quick_check yields a single "ok" row when it finds no problems, hence the
            // case-insensitive match; a non-string result arrives here as null and also throws.
            if (! string.Equals(result, "OK", StringComparison.OrdinalIgnoreCase))
            {
                throw new IntegrityCheckException(result);
            }
            base.CheckIntegrity();
        }

        public static SQLiteScopeConnection OpenDataBase(string strFileName)
        {
            var oDataConnection = new SQLiteScopeConnection(strFileName);
            return oDataConnection;
        }
        
        public static SQLiteScopeConnection CreateDataBase(string strFileName)
        {
            var oDataConnection = new SQLiteScopeConnection(strFileName);
            // With overwrite false, an existing file is kept and the returned false is ignored, so
            // this also opens existing databases.
            oDataConnection.FactoryObject.CreateDatabaseFile(strFileName, false);
            
            return oDataConnection;
        }

        private void ExecuteCommand(string commandText)
        {
            using (var connection = Factory.CreateConnection(ConnectString))
            using (var command = Factory.CreateCommand())
            {
                connection.Open();
                command.Connection = connection;
                command.CommandText = commandText;
                command.ExecuteNonQuery();
            }
        }

        private T ExecuteScalar<T>(string commandText)
        {
            using (var connection = Factory.CreateConnection(ConnectString))
            using (var command = Factory.CreateCommand())
            {
                connection.Open();
                command.Connection = connection;
                command.CommandText = commandText;
                var result = command.ExecuteScalar();
                // A result that is not a T, such as DBNull or null, falls through to default(T).
                if (result is T value)
                {
                    return value;
                }
            }

            return default;
        }
    }
}
