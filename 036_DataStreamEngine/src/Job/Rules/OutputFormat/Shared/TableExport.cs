using System;
using System.IO;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.DataOperation.Output;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using Monitor = WelmeLio.Core.Architecture.Threading.Background.Monitor;

namespace DataStream.Engine.Job.Rules.OutputFormat.Shared
{
    /// <summary>
    /// Writes a table through an export processor of the DynamicTable report output (HTML, XML):
    /// the table is copied into a report table of text columns and pumped with its header.
    /// The report table also serves the text template's row tokens.
    /// </summary>
    internal static class TableExport
    {
        public static void Export(RecordTable table, Func<IExportTextStorage, IExportProcessor> createProcessor, TextWriter textWriter)
        {
            using (Table report = CreateReport(table))
            {
                new ExportPump(report, createProcessor(new ExportStorageWriter(textWriter))).ExecuteTask(Monitor.Empty);
            }
        }

        /// <summary>
        /// A report table of text columns holding the table's rows.
        /// </summary>
        public static Table CreateReport(RecordTable table)
        {
            Table report = new Table();
            report.Columns.BeginEdit();
            for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                report.Columns.Add(table.Columns[intColumn].Name, Column.StorageType.Text);
            report.Columns.EndEdit();

            foreach (RecordRow row in table.Rows)
            {
                Row reportRow = report.CreateRow();
                report.Rows.Add(reportRow);
                for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                    report[reportRow, report.Columns[intColumn]] = row[table.Columns[intColumn]];
            }
            return report;
        }

        /// <summary>
        /// The export goes straight into the writer (an XML declaration names its encoding).
        /// </summary>
        private class ExportStorageWriter : IExportTextStorage
        {
            public ExportStorageWriter(TextWriter textWriter)
            {
                Output = textWriter;
            }

            public TextWriter Output { get; }

            public void OutputOpen(ICellSource cellSource)
            {
            }

            public void OutputClose(ICellSource cellSource, bool bSucessful)
            {
                Output.Flush();
            }
        }
    }
}
