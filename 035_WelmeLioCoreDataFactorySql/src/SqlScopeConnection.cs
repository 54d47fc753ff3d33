/*
 * Opens SQL Server databases as ScopeConnection instances by building a connection string from a
 * server, a database and optional credentials. The private constructor makes the static methods
 * the only way to create one.
 */
using WelmeLio.Core.Data.Dialect.DataConnection;
using System.Data.SqlClient;

#pragma warning disable IDE0130

namespace WelmeLio.Core.Data.FactorySql
{
    public class SqlScopeConnection : ScopeConnection<SqlDataObjectFactory>
    {
        private SqlScopeConnection(string strConnection) : base(strConnection)
        {
        }

        public static SqlScopeConnection OpenDataBase(string strServer, string strDatabase)
        {
            return new SqlScopeConnection(MakeConnectionString(strServer, strDatabase, string.Empty, string.Empty));
        }

        public static SqlScopeConnection OpenDataBase(string strServer, string strDatabase, string strUserName, string strPassword)
        {
            return new SqlScopeConnection(MakeConnectionString(strServer, strDatabase, strUserName, strPassword));
        }

        /// <summary>
        /// Builds the same connection string as the two-argument OpenDataBase.
        /// </summary>
        public static SqlScopeConnection CreateDataBase(string strServer, string strDatabase)
        {
            return new SqlScopeConnection(MakeConnectionString(strServer, strDatabase, string.Empty, string.Empty));
        }

        // Helpers
        static string MakeConnectionString(string strServer, string strDatabase, string strUserName, string strPassword)
        {
            SqlConnectionStringBuilder builder = new();
            builder.DataSource = strServer;
            builder.InitialCatalog = strDatabase;
            // SQL login is used only when both name and password are non-empty. A name without a
            // password falls back to integrated Windows authentication, and the name is then
            // ignored.
            if (!string.IsNullOrEmpty(strUserName) && !string.IsNullOrEmpty(strPassword))
            {
                builder.UserID = strUserName;
                builder.Password = strPassword;
            }
            else
            {
                builder.IntegratedSecurity = true;
            }
            // The connection timeout is in seconds.
            builder.ConnectTimeout = 30;
            return builder.ConnectionString;
        }

    }
}
