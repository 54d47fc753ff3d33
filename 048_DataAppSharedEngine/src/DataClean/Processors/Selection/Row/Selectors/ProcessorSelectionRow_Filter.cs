/*
 * Row selector that matches a row when any column picked by its column selector holds exactly a
 * given value.
 */
using System;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors
{
    public class ProcessorSelectionRow_Filter : ProcessorSelectionRow_Base
    {
        private readonly ProcessorSelectionColumn_Base _columnSelector;
        private readonly string _value;
        private readonly StringComparison _comparison;

        public ProcessorSelectionRow_Filter(ProcessorSelectionColumn_Base columnSelector, string value, bool matchCase)
        {
            _columnSelector = columnSelector;
            // A null value is stored as empty, so it then matches cells that are null or empty.
            _value = value ?? string.Empty;
            // Ordinal comparison when matchCase is set, otherwise OrdinalIgnoreCase.
            _comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }

        public override bool IsRowMatch(ProcessorContextDirect processorContext, ITextRow row)
        {
            var columns = processorContext.ViewSource?.Columns;
            if (_columnSelector == null || columns == null || row == null)
                return false;
            // This tests equality of the whole cell, not containment: with case ignored, "ok"
            // matches a cell "OK" but not "ok!". A null cell is compared as empty, and the search
            // stops at the first matching column.
            return columns.Where(column => _columnSelector.IsColumnMatch(processorContext, column)).Any(column => string.Equals(row[column] ?? string.Empty, _value, _comparison));
        }
    }
}
