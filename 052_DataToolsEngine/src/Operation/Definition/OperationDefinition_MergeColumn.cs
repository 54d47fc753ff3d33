/*
 * Holds the settings of a column merge: the columns to join, the name of the resulting column and
 * the text placed between their values. Each setter goes through SetAndNotify, so the operation
 * raises its change events. CreateExecutor hands this definition to OperationExecutor_MergeColumn.
 */
using System;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Execution;
using DataTools.Engine.Operation.Interface;

namespace DataTools.Engine.Operation.Definition
{
    /// <summary>
    /// Replaces the merged columns by one column holding their values joined with the separator.
    /// </summary>
    public class OperationDefinition_MergeColumn : OperationDefinition_Base
    {
        private string _mergedName = "Merged";
        private string _separator = " ";

        public OperationDefinition_MergeColumn()
        {
            ColumnsMerge = new OperationElementCollection<ColumnRef>(this, nameof(ColumnsMerge));
        }

        public override string Name => "Merge Columns";

        public OperationElementCollection<ColumnRef> ColumnsMerge { get; }

        public string MergedName { get => _mergedName; set => SetAndNotify(ref _mergedName, value); }

        public string Separator { get => _separator; set => SetAndNotify(ref _separator, value); }

        /// <summary>
        /// Fewer than two columns leaves nothing to join, and an empty merged name is refused. The
        /// separator is not checked, so it may be empty.
        /// </summary>
        public override bool CanExecute() => base.CanExecute() && ColumnsMerge.Count > 1 && !string.IsNullOrEmpty(_mergedName);

        public override IOperationExecutor CreateExecutor(Func<string, DataProfile> resolveProfile)
        {
            return new OperationExecutor_MergeColumn(this, resolveProfile);
        }
    }
}
