namespace WelmeLio.Core.Data.FactorySqLite
{
    using System;
    using System.Data.SQLite;
    using global::WelmeLio.Core.Data.Dialect.Common;
    using global::WelmeLio.Core.Data.Dialect.DataConnection;
    using global::WelmeLio.Core.Data.Exceptions;

    public class SQLiteScopeConnection : ScopeConnection<SQLiteDataObjectFactory>
    {
        /// <summary>
        /// Private, so callers must go through the static factory methods; the file path is handed
        /// to the base as its connection string.
        /// </summary>
        private SQLiteScopeConnection(string strConnection) : base(strConnection)
        {
        }

        public override void ExecuteCleanup()
        {
            // VACUUM must be run outside of any transactions
            ExecuteCommand("VACUUM");

            base.ExecuteCleanup();
        }

        public override void CheckIntegrity()
        {
            var strResult = ExecuteScalar<string>("PRAGMA quick_check");

            // ExecuteScalar keeps only the first row and the match ignores case; a null or
            // non-string result fails the test and reaches the exception as a null message.
            if (!string.Equals(strResult, "OK", StringComparison.OrdinalIgnoreCase))
            {
                throw new IntegrityCheckException(strResult);
            }

            base.CheckIntegrity();
        }

        /// <summary>
        /// Opens an existing database to begin transactions.
        /// </summary>
        /// <returns>Returns an open conneciton to the database.</returns>
        /// <param name="strFileName">Path to the database to open</param>
        public static SQLiteScopeConnection OpenDataBase(string strFileName)
        {
            return new SQLiteScopeConnection(strFileName);
        }

        /// <summary>
        /// Creates a new database.
        /// </summary>
        /// <param name="strFileName">Path to the new database file.</param>
        /// <returns>An open connection to the new database.</returns>
        public static SQLiteScopeConnection CreateDataBase(string strFileName)
        {
            var dbScopeConnection = new SQLiteScopeConnection(strFileName);
            // With overwrite false an existing file is kept, so an existing path is opened rather
            // than replaced; the boolean result is ignored.
            dbScopeConnection.FactoryObject.CreateDatabaseFile(strFileName, false);
            return dbScopeConnection;
        }



        private void ExecuteCommand(string commandText)
        {
            using (var conn = Factory.CreateConnection(ConnectString))
            {
                using (var cmd = Factory.CreateCommand())
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = commandText;
                    cmd.ExecuteNonQuery();
                }
            }
        }


        T ExecuteScalar<T>(string commandText)
        {
            using (var conn = Factory.CreateConnection(ConnectString))
            {
                using (var cmd = Factory.CreateCommand())
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = commandText;
                    var result = cmd.ExecuteScalar();
                    // No conversion is attempted: a result not already of type T, such as a long
                    // asked for as int, yields default.
                    if (result is T resultT)
                        return resultT;
                }
            }

            return default;
        }
    }
}
