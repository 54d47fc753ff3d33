using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Exchange.Target.TableConsumer;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A SQL Server table that the rows are added to, in one transaction. A missing table is
    /// created with a text column for each column of the rows.
    /// </summary>
    public class TargetDescriptorSqlServer : ITargetDescriptor
    {
        private readonly string _serverName;
        private readonly string _databaseName;
        private readonly Func<SqlScopeConnection> _openConnection;

        public TargetDescriptorSqlServer(string serverName, string databaseName, string tableName, Func<SqlScopeConnection> openConnection)
        {
            _serverName = serverName;
            _databaseName = databaseName;
            _openConnection = openConnection;
            Name = tableName;
        }

        public string Name { get; }

        public string Location => $"{_serverName}/{_databaseName}/{Name}";

        public ITargetInstanceDescriptor Profile => null;

        public bool SupportPreview => false;

        public string LocationName => $"{_serverName}/{_databaseName}";

        public ITarget CreateTarget(string groupName, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            return new TargetTableBuffer(WriteTable, groupName, valueBag, logTarget);
        }

        public void WriteTable(RecordTable table)
        {
            using (SqlScopeConnection connection = _openConnection())
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                IDataObjectFactory factory = connection.Factory;
                string strTable = factory.FormatterField.ToName(Name);
                List<string> columns = Enumerable.Range(0, table.Columns.Count).Select(index => factory.FormatterField.ToName(table.Columns[index].Name)).ToList();

                Execute(scope, factory, $"IF OBJECT_ID(@TableName, 'U') IS NULL CREATE TABLE {strTable} ({string.Join(", ", columns.Select(column => column + " NVARCHAR(MAX) NULL"))})", new object[] { Name }, "@TableName");

                string strInsert = $"INSERT INTO {strTable} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", columns.Select((column, index) => "@P" + index))})";
                string[] parameterNames = columns.Select((column, index) => "@P" + index).ToArray();
                for (int intRow = 0; intRow < table.Rows.Count; intRow++)
                {
                    RecordRow row = table.Rows[intRow];
                    Execute(scope, factory, strInsert, Enumerable.Range(0, table.Columns.Count).Select(index => (object)row[table.Columns[index]]).ToArray(), parameterNames);
                }
                scope.Exit(false);
            }
        }

        private static void Execute(IScopeInstance scope, IDataObjectFactory factory, string strSql, object[] values, params string[] parameterNames)
        {
            using (IDbCommand command = factory.CreateCommand())
            {
                command.Connection = scope.Connection;
                command.Transaction = scope.Transaction;
                command.CommandText = strSql;
                for (int index = 0; index < parameterNames.Length; index++)
                {
                    IDbDataParameter parameter = factory.CreateParameter(parameterNames[index]);
                    parameter.Value = values[index] ?? (object)System.DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
