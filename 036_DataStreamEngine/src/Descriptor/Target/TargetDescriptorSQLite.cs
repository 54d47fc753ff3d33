/*
 * Writes a table of records to a new SQLite file. The file is deleted and created again, and a
 * table named after the file's base name gets one text column per record column. The rows are then
 * inserted with the SQL Server descriptor's shared helpers, all inside one update scope of that
 * connection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A SQLite database file (replaced) holding the rows in one table named after the file, a
    /// text column for each column of the rows, written in one transaction.
    /// </summary>
    public class TargetDescriptorSQLite : TargetDescriptorFormat
    {
        /// <summary>
        /// The path is split into Name and LocationName: "C:\out\data.db" gives "data.db" and
        /// "C:\out", and a group "A" then gives "dataA.db".
        /// </summary>
        public TargetDescriptorSQLite(string filePath, ITargetNamer shaper, ILoggerDescriptor logger)
            : base(Path.GetFileName(filePath), Path.GetDirectoryName(filePath), shaper, logger)
        {
        }

        /// <summary>
        /// With false, CreateTarget hands the buffer no text writer, so this file has no preview.
        /// </summary>
        public override bool SupportPreview => false;

        protected override void WriteTable(string targetName, RecordTable table)
        {
            string strFile = Path.Combine(LocationName, targetName);
            // The folder is created first so that deleting and creating the file can't fail on a
            // missing folder; File.Delete does nothing when the file is absent.
            Directory.CreateDirectory(LocationName);
            File.Delete(strFile);
            using (SQLiteScopeConnection connection = SQLiteScopeConnection.CreateDataBase(strFile))
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                IDataObjectFactory factory = connection.Factory;
                // The table takes the target's base name, group included: "dataA.db" gives a table
                // formatted from "dataA".
                string strTable = factory.FormatterField.ToName(Path.GetFileNameWithoutExtension(targetName));
                // Column names keep the record table's order, because InsertRows binds @P0, @P1
                // and so on to values by that same index.
                List<string> columns = Enumerable.Range(0, table.Columns.Count).Select(index => factory.FormatterField.ToName(table.Columns[index].Name)).ToList();

                // No parameter names are passed, so Execute reads nothing from the empty value
                // array.
                TargetDescriptorSqlServer.Execute(scope, factory, $"CREATE TABLE {strTable} ({string.Join(", ", columns.Select(column => column + " TEXT NULL"))})", new object[0]);

                TargetDescriptorSqlServer.InsertRows(scope, factory, strTable, columns, table);
                scope.Exit(false);
            }
        }
    }
}
