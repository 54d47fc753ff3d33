/*
 * Column selector that matches a column by name against a fixed set of names, with case
 * sensitivity taken from the rule that builds it.
 */
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Selectors
{
    public class ProcessorSelectionColumn_ListName : ProcessorSelectionColumn_Base
    {
        private readonly HashSet<string> _setNames;

        public ProcessorSelectionColumn_ListName(RuleSelectionColumn_ListName rule)
        {
            // Ordinal comparison when MatchCase is set, otherwise OrdinalIgnoreCase; with
            // MatchCase off, "Email" in the list matches a column named "EMAIL".
            _setNames = new HashSet<string>(rule.ColumnNames, rule.MatchCase ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
        }

        public override bool IsColumnMatch(ProcessorContextDirect processorContext, IDataColumn column)
        {
            // A column whose name is null never matches.
            return column.Name != null && _setNames.Contains(column.Name);
        }
    }
}
