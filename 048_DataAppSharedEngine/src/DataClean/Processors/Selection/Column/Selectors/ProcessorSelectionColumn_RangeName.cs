/*
 * Column selector that matches the columns lying between two named columns, both ends included, in
 * the context's source view.
 */
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors
{
    public class ProcessorSelectionColumn_RangeName : ProcessorSelectionColumn_Base
    {
        private readonly string _fromName;
        private readonly string _toName;

        public ProcessorSelectionColumn_RangeName(string fromName, string toName)
        {
            _fromName = fromName;
            _toName = toName;
        }

        public override bool IsColumnMatch(ProcessorContextDirect processorContext, IDataColumn column)
        {
            var columns = processorContext.ViewSource?.Columns;
            if (columns == null || column == null)
                return false;
            // Both ends are looked up again on every call from the view's current columns, and the
            // tested column is located by its ID, not its Ordinal.
            int from = columns.FindIndexByName(_fromName);
            int to = columns.FindIndexByName(_toName);
            int index = columns.FindIDIndex(column.ID);
            // If either name gives a negative index, nothing matches; the two ends may be in
            // either order.
            return from >= 0 && to >= 0 && index >= Math.Min(from, to) && index <= Math.Max(from, to);
        }
    }
}
