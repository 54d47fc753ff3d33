/*
 * Column operation that adds the columns described in AddColumns, each with a name and a cell
 * value.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean.Processors.Operation.Column.Processors;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Rules
{
    /// <summary>
    /// Adds new columns after the last selected column.
    /// </summary>
    public class RuleOperationColumn_Add : RuleOperationColumn_Base
    {
        public List<AddColumn> AddColumns { get; set; } = new List<AddColumn>();

        /// <summary>
        /// The processor receives the rule's ID together with the list of columns to add.
        /// </summary>
        public override object CreateProcessor() => new ProcessorOperationColumn_Add(ID, AddColumns);
    }
}
