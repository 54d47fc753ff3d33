/*
 * Column selector that matches columns whose Ordinal lies within an inclusive range of positions.
 */
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors
{
    public class ProcessorSelectionColumn_RangeIndex : ProcessorSelectionColumn_Base
    {
        private readonly int _fromIndex;
        private readonly int _toIndex;

        public ProcessorSelectionColumn_RangeIndex(int fromIndex, int toIndex)
        {
            _fromIndex = fromIndex;
            _toIndex = toIndex;
        }

        public override bool IsColumnMatch(ProcessorContextDirect processorContext, IDataColumn column)
        {
            // The bounds are ordered with Min and Max, so the range may be given either way round:
            // from 5 to 2 matches ordinals 2, 3, 4 and 5.
            return column != null && column.Ordinal >= Math.Min(_fromIndex, _toIndex) && column.Ordinal <= Math.Max(_fromIndex, _toIndex);
        }
    }
}
