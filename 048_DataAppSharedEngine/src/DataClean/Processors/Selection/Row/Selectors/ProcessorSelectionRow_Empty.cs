/*
 * Row selector that matches a row when every column picked by its column selector is empty, or,
 * with filled set, when every one of them has a value.
 */
using System.Linq;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors
{
    public class ProcessorSelectionRow_Empty : ProcessorSelectionRow_Base
    {
        private readonly ProcessorSelectionColumn_Base _columnSelector;
        private readonly bool _filled;

        public ProcessorSelectionRow_Empty(ProcessorSelectionColumn_Base columnSelector, bool filled)
        {
            _columnSelector = columnSelector;
            _filled = filled;
        }

        /// <summary>
        /// Without a column selector, or a table to find columns in, no row matches.
        /// </summary>
        public override bool IsRowMatch(ProcessorContextDirect processorContext, ITextRow row)
        {
            var columns = processorContext.ViewSource?.Columns;
            if (_columnSelector == null || columns == null || row == null)
                return false;
            // The column selector is asked about each column of the source view, and the result is
            // listed once so it can be both counted and tested.
            var selected = columns.Where(column => _columnSelector.IsColumnMatch(processorContext, column)).ToList();
            // No selected column means no match. Example with columns A = "x" and B = "" selected:
            // no match with _filled false, because A is not empty, and no match with _filled true,
            // because B is empty.
            return selected.Count > 0 && selected.All(column => string.IsNullOrEmpty(row[column]) != _filled);
        }
    }
}
