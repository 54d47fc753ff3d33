/*
 * Adds records to a SQL Server table through a connection taken from the supplied delegate. The
 * table is created only when no user table of that name exists, and then each row is inserted with
 * parameters inside one update scope. InsertRows and Execute work only on the scope and factory
 * they are given, which is why the SQLite descriptor can use them too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A SQL Server table that the rows are added to, in one transaction. A missing table is
    /// created with a text column for each column of the rows. A shaper's groups go to tables
    /// named with the group after the table's name.
    /// </summary>
    public class TargetDescriptorSqlServer : TargetDescriptorFormat
    {
        /// <summary>
        /// Called once for each table written, and the connection it returns is disposed when the
        /// write ends.
        /// </summary>
        private readonly Func<SqlScopeConnection> _openConnection;

        /// <summary>
        /// Without a shaper or logger, the base class's Logger?.WriteLog call logs nothing.
        /// </summary>
        public TargetDescriptorSqlServer(string serverName, string databaseName, string tableName, Func<SqlScopeConnection> openConnection)
            : this(serverName, databaseName, tableName, openConnection, null, null)
        {
        }

        /// <summary>
        /// The server and database become LocationName: "srv", "Sales" and "Orders" give
        /// LocationName "srv/Sales" and Location "srv/Sales/Orders".
        /// </summary>
        public TargetDescriptorSqlServer(string serverName, string databaseName, string tableName, Func<SqlScopeConnection> openConnection, ITargetNamer shaper, ILoggerDescriptor logger)
            : base(tableName, $"{serverName}/{databaseName}", shaper, logger)
        {
            _openConnection = openConnection;
        }

        /// <summary>
        /// Overridden because the base Path.Combine would join with the platform's separator; here
        /// the parts are always joined with '/'.
        /// </summary>
        public override string Location => $"{LocationName}/{Name}";

        public override bool SupportPreview => false;

        protected override void WriteTable(string targetName, RecordTable table)
        {
            using (SqlScopeConnection connection = _openConnection())
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                IDataObjectFactory factory = connection.Factory;
                // Unlike in SQLite, the whole target name is formatted, group suffix included,
                // with nothing stripped.
                string strTable = factory.FormatterField.ToName(targetName);
                List<string> columns = Enumerable.Range(0, table.Columns.Count).Select(index => factory.FormatterField.ToName(table.Columns[index].Name)).ToList();

                // OBJECT_ID with 'U' is NULL only when no user table has the raw target name,
                // which is passed as @TableName. An existing table keeps its columns, and the rows
                // are appended to it.
                Execute(scope, factory, $"IF OBJECT_ID(@TableName, 'U') IS NULL CREATE TABLE {strTable} ({string.Join(", ", columns.Select(column => column + " NVARCHAR(MAX) NULL"))})", new object[] { targetName }, "@TableName");

                InsertRows(scope, factory, strTable, columns, table);
                scope.Exit(false);
            }
        }

        /// <summary>
        /// Adds the rows to the table (its name and columns as the factory writes them).
        /// </summary>
        internal static void InsertRows(IScopeInstance scope, IDataObjectFactory factory, string strTable, List<string> columns, RecordTable table)
        {
            // Values are bound by position, not by column name: columns [Id, Name] give "INSERT
            // INTO T (Id, Name) VALUES (@P0, @P1)".
            string strInsert = $"INSERT INTO {strTable} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", columns.Select((column, index) => "@P" + index))})";
            // These are the same names, built in the same order, as in the statement above.
            string[] parameterNames = columns.Select((column, index) => "@P" + index).ToArray();
            for (int intRow = 0; intRow < table.Rows.Count; intRow++)
            {
                RecordRow row = table.Rows[intRow];
                // One statement runs per row, with values read in the order of the table's
                // columns. An empty table inserts nothing, though the table has still been
                // created.
                Execute(scope, factory, strInsert, Enumerable.Range(0, table.Columns.Count).Select(index => (object)row[table.Columns[index]]).ToArray(), parameterNames);
            }
        }

        /// <summary>
        /// values needs at least as many entries as parameterNames, and any extra values are
        /// ignored. params lets a caller pass one name inline or none at all.
        /// </summary>
        internal static void Execute(IScopeInstance scope, IDataObjectFactory factory, string strSql, object[] values, params string[] parameterNames)
        {
            using (IDbCommand command = factory.CreateCommand())
            {
                // Each command joins the scope's connection and transaction, so every statement
                // belongs to the same scope.
                command.Connection = scope.Connection;
                command.Transaction = scope.Transaction;
                command.CommandText = strSql;
                for (int index = 0; index < parameterNames.Length; index++)
                {
                    IDbDataParameter parameter = factory.CreateParameter(parameterNames[index]);
                    // ADO.NET sends SQL NULL only for DBNull.Value, so null becomes DBNull.Value.
                    parameter.Value = values[index] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
