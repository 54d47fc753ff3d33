/*
 * Column selector that matches a column when its Ordinal is one of a fixed set of positions.
 */
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors
{
    public class ProcessorSelectionColumn_ListIndex : ProcessorSelectionColumn_Base
    {
        private readonly HashSet<int> _columnIndexes;

        public ProcessorSelectionColumn_ListIndex(IEnumerable<int> columnIndexes)
        {
            // Builds a new hash set from the indexes, so duplicates collapse and each check is a
            // set lookup; for example, [2, 2, 5] keeps 2 and 5. Later changes to the source list
            // do not reach it.
            _columnIndexes = new HashSet<int>(columnIndexes);
        }

        public override bool IsColumnMatch(ProcessorContextDirect processorContext, IDataColumn column)
        {
            return column != null && _columnIndexes.Contains(column.Ordinal);
        }
    }
}
