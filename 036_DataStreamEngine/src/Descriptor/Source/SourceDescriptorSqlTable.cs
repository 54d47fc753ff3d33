/*
 * Describes a SQL Server table as a source. ReadTable opens a connection, enters a scope, runs
 * SELECT * against the table, and copies every row into a RecordTable with every cell turned into
 * a string. The column order comes from the query result. Location joins the server name and the
 * database name with a slash.
 */
using System;
using System.Data;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Source
{
    /// <summary>
    /// A table of a SQL Server database, read whole as text cells.
    /// </summary>
    public class SourceDescriptorSqlTable : ISourceDescriptor
    {
        /// <summary>
        /// The delegate is called on each ReadTable, so each read gets its own connection, which
        /// the using block disposes.
        /// </summary>
        private readonly Func<SqlScopeConnection> _openConnection;
        private readonly string _serverName;
        private readonly string _databaseName;

        public SourceDescriptorSqlTable(Func<SqlScopeConnection> openConnection, string serverName, string databaseName, string tableName, DataProfile profile)
        {
            _openConnection = openConnection;
            _serverName = serverName;
            _databaseName = databaseName;
            Name = tableName;
            Profile = profile;
        }

        public string Name { get; }

        public string Location => $"{_serverName}/{_databaseName}";

        public ISourceInstanceDescriptor Instance => new SourceInstanceProfile(Profile);

        public DataProfile Profile { get; }

        public RecordTable ReadTable()
        {
            RecordTable table = new RecordTable();
            using (SqlScopeConnection connection = _openConnection())
            using (IScopeInstance scope = connection.EnterUpdate())
            using (IDbCommand command = connection.Factory.CreateCommand())
            {
                command.Connection = scope.Connection;
                command.Transaction = scope.Transaction;
                // The table name goes through the factory's field formatter instead of being
                // placed in the SQL text as it stands.
                command.CommandText = $"SELECT * FROM {connection.Factory.FormatterField.ToName(Name)}";
                using (IDataReader reader = command.ExecuteReader())
                {
                    // Columns are added from the reader before any row, so each row's values line
                    // up with the columns by position.
                    for (int intColumn = 0; intColumn < reader.FieldCount; intColumn++)
                        table.Columns.Add(reader.GetName(intColumn));

                    // One buffer is reused for every row; ConvertAll builds a fresh string array
                    // each time, so rows never share this buffer.
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        RecordRow row = table.CreateRow();
                        table.Rows.Add(row);
                        // Null and DBNull both become an empty string, and any other value goes
                        // through Convert.ToString, so an int 42 becomes "42".
                        row.SetValues(Array.ConvertAll(values, value => value == null || value is DBNull ? string.Empty : Convert.ToString(value)));
                    }
                }
                // The scope is exited after the reader is closed and before the using blocks
                // dispose the command, scope and connection.
                scope.Exit(false);
            }
            return table;
        }
    }
}
