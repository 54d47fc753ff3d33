/*
 * Turns each Cleaner's rules into processors and applies them in place to one RecordTable. The
 * column and then the row operations of every Cleaner run first, Cleaner by Cleaner. After that,
 * the cell operations of all Cleaners are built once and applied row by row, with progress
 * reported to the monitor and errors to the tracker. The header comes last: the operations that
 * select the header run on a temporary row of column names. A single context object is shared by
 * all of these steps and advances once for each data row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Row.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.DataClean
{
    /// <summary>
    /// Applies its Cleaners, in order, to a table: each cleaner's column operations, then its row
    /// operations, then its cell operations on every row and on the header (the column names).
    /// Processors are built for each table, so one executor can serve tasks running side by side.
    /// </summary>
    public class DataCleanExecutor
    {
        private readonly List<DataCleanRules> _cleaners;

        public DataCleanExecutor(IEnumerable<DataCleanRules> cleaners)
        {
            // Null entries are dropped. A null sequence throws here, which DataCleanExecutorDirect
            // avoids by passing an empty array.
            _cleaners = cleaners.Where(cleaner => cleaner != null).ToList();
        }

        public IReadOnlyList<DataCleanRules> Cleaners => _cleaners;

        public void ProcessTable(RecordTable table, DataCleanTracker tracker, IMonitor monitor)
        {
            ProcessTable(table, tracker, monitor, null);
        }

        /// <summary>
        /// A row whose operations throw keeps the changes made before the error and counts as a
        /// row error. Stops early when the tracker is cancelled or the monitor stops running.
        /// changes (when given) records which rules changed which columns, rows and cells.
        /// </summary>
        public void ProcessTable(RecordTable table, DataCleanTracker tracker, IMonitor monitor, ChangeMonitorTrack changes)
        {
            // The context's HeaderRow is set only while the header is being processed.
            ProcessorContextDirect processorContext = new ProcessorContextDirect { ViewSource = table };

            foreach (DataCleanRules cleaner in _cleaners)
            {
                foreach (RuleOperationColumn_Base ruleColumn in cleaner.ColumnOperators)
                {
                    // The selector is looked up by ID in the same Cleaner. If none matches, or
                    // either rule builds a processor of another type, the operation is skipped
                    // without any error.
                    var columnSelector = cleaner.ColumnSelectors.FirstOrDefault(rule => rule.ID == ruleColumn.SelectorID)?.CreateProcessor() as ProcessorSelectionColumn_Base;
                    if (columnSelector != null && ruleColumn.CreateProcessor() is ProcessorOperationColumn_Base processor)
                    {
                        // The columns are chosen once, before the operation runs, from the columns
                        // present at that moment.
                        List<DataColumn> columns = table.Columns.Cast<DataColumn>().Where(column => columnSelector.IsColumnMatch(processorContext, column)).ToList();
                        processor.ProcessTable(processorContext, table, columns, changes);
                    }
                }

                foreach (RuleOperationRow_Base ruleRow in cleaner.RowOperators)
                {
                    var rowSelector = cleaner.RowSelectors.FirstOrDefault(rule => rule.ID == ruleRow.SelectorID)?.CreateProcessor() as ProcessorSelectionRow_Base;
                    if (rowSelector != null && ruleRow.CreateProcessor() is ProcessorOperationRow_Base processor)
                    {
                        // The selector is handed over as a predicate, so the processor decides
                        // which rows to test.
                        processor.ProcessTable(processorContext, table, row => rowSelector.IsRowMatch(processorContext, row), changes);
                    }
                }
            }

            // Built after the column and row operations of every Cleaner, so all cell work runs
            // after all structural work, whatever the Cleaner order.
            List<CellOperation> operations = CreateOperations();
            // The size is taken after the column and row operations, so progress is measured
            // against the table as they left it.
            monitor?.Initialise(table.Rows.Count);
            for (int intRow = 0; intRow < table.Rows.Count; intRow++)
            {
                // Checked before each row, so rows already done keep their changes and later rows
                // stay as they were. The header is still processed after a break.
                if ((tracker != null && tracker.CancelRequested) || (monitor != null && !monitor.Running))
                    break;

                RecordRow row = table.Rows[intRow];
                // Advanced once for each row visited, before its operations run, even when they
                // throw.
                processorContext.Increment();
                try
                {
                    ProcessRow(table, row, processorContext, operations, changes);
                }
                catch (Exception expError)
                {
                    // The log uses 1-based row numbers, so index 0 appears as row 1.
                    AppLog.Output.WriteError($"Cleaning row {intRow + 1}.", "Data Clean", expError);
                    tracker?.AddError();
                }

                // Set to the 1-based position reached, so after index 9 the count is 10. Rows that
                // failed are included, because errors are counted separately.
                tracker?.SetRowCount(intRow + 1);
                monitor?.UpdateProgress(intRow + 1);
            }

            ProcessHeader(table, processorContext, operations, tracker);
        }

        /// <summary>
        /// Applies the operations whose selectors take the row to the cells of their columns.
        /// </summary>
        private static void ProcessRow(RecordTable table, RecordRow row, ProcessorContextDirect processorContext, List<CellOperation> operations, ChangeMonitorTrack changes)
        {
            foreach (CellOperation operation in operations)
            {
                // Each operation tests the row for itself, so edits made by an earlier operation
                // can change whether a later one selects the row.
                if (!operation.RowSelector.IsRowMatch(processorContext, row))
                    continue;

                for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                {
                    DataColumn column = table.Columns[intColumn];
                    if (operation.ColumnSelector.IsColumnMatch(processorContext, column))
                    {
                        // The value is read fresh for each operation, so operations on the same
                        // cell are applied one after another in Cleaner order.
                        string value = row[column];
                        string result = operation.CellProcessor.ProcessValue(processorContext, column, row, value);
                        row[column] = result;
                        // Only a real change is recorded: a result equal to the old text under
                        // ordinal comparison is written back but not noted.
                        if (changes != null && !string.Equals(value, result))
                            changes.AddCellChange(column.Name, row.ID, operation.RuleID);
                    }
                }
            }
        }

        /// <summary>
        /// The operations on the header work on a row of the column names; the columns are renamed
        /// after the data rows, so selectors by name find the same columns for both.
        /// </summary>
        private static void ProcessHeader(RecordTable table, ProcessorContextDirect processorContext, List<CellOperation> operations, DataCleanTracker tracker)
        {
            // Only operations whose row selector is the header selector are used here. Any other
            // selector, including all rows, never touches the header.
            List<CellOperation> headerOperations = operations.Where(operation => operation.RowSelector is ProcessorSelectionRow_Header).ToList();
            if (headerOperations.Count == 0)
                return;

            // The names are keyed by the column objects themselves, so column selectors see the
            // same columns as they did for the data rows.
            RecordRow headerRow = table.CreateRow();
            for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                headerRow[table.Columns[intColumn]] = table.Columns[intColumn].Name;

            processorContext.HeaderRow = headerRow;
            try
            {
                // No change monitor is passed, so header renames are never recorded as cell
                // changes.
                ProcessRow(table, headerRow, processorContext, headerOperations, null);

                // Names are written back only after every operation has finished. If one throws,
                // this loop is skipped and all names stay as they were.
                for (int intColumn = 0; intColumn < table.Columns.Count; intColumn++)
                    table.Columns[intColumn].Name = headerRow[table.Columns[intColumn]];
            }
            catch (Exception expError)
            {
                AppLog.Output.WriteError("Cleaning the header.", "Data Clean", expError);
                tracker?.AddError();
            }
            finally
            {
                // Cleared in every case, so later use of the context never sees a stale header
                // row.
                processorContext.HeaderRow = null;
            }
        }

        /// <summary>
        /// An operation whose selectors are not in its Cleaner selects nothing and is left out.
        /// </summary>
        private List<CellOperation> CreateOperations()
        {
            List<CellOperation> operations = new List<CellOperation>();
            foreach (DataCleanRules cleaner in _cleaners)
            {
                foreach (RuleOperationCell_Base ruleCell in cleaner.CellOperators)
                {
                    // Selectors are searched only in the rule's own Cleaner, never in the other
                    // Cleaners of this executor.
                    var rowSelector = cleaner.RowSelectors.FirstOrDefault(rule => rule.ID == ruleCell.RowSelectorID)?.CreateProcessor() as ProcessorSelectionRow_Base;
                    var columnSelector = cleaner.ColumnSelectors.FirstOrDefault(rule => rule.ID == ruleCell.ColumnSelectorID)?.CreateProcessor() as ProcessorSelectionColumn_Base;
                    var cellProcessor = ruleCell.CreateProcessor() as ProcessorOperationCell_Base;
                    // A rule missing any one of the three parts is dropped. For example, a rule
                    // whose row selector is found but whose column selector ID matches nothing is
                    // left out.
                    if (rowSelector != null && columnSelector != null && cellProcessor != null)
                    {
                        operations.Add(new CellOperation(ruleCell.ID, rowSelector, columnSelector, cellProcessor));
                    }
                }
            }
            return operations;
        }

        /// <summary>
        /// Pairs a cell rule's ID with its processors, so each processor is built once for each
        /// table rather than once for each row.
        /// </summary>
        private class CellOperation
        {
            public CellOperation(Guid ruleID, ProcessorSelectionRow_Base rowSelector, ProcessorSelectionColumn_Base columnSelector, ProcessorOperationCell_Base cellProcessor)
            {
                RuleID = ruleID;
                RowSelector = rowSelector;
                ColumnSelector = columnSelector;
                CellProcessor = cellProcessor;
            }

            public Guid RuleID { get; }
            public ProcessorSelectionRow_Base RowSelector { get; }
            public ProcessorSelectionColumn_Base ColumnSelector { get; }
            public ProcessorOperationCell_Base CellProcessor { get; }
        }
    }
}
