using System;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Execution;
using DataTools.Engine.Operation.Interface;

namespace DataTools.Engine.Operation.Definition
{
    /// <summary>
    /// Keeps the first row of each key (the values of the key columns) and drops rows whose key is
    /// also found in the compare file, when one is given.
    /// </summary>
    public class OperationDefinition_DeduplicateRow : OperationDefinition_Base
    {
        private string _fileNameCompare = string.Empty;

        public OperationDefinition_DeduplicateRow()
        {
            ColumnsKey = new OperationElementCollection<ColumnRef>(this, nameof(ColumnsKey));
            DelimitersCompare = Own(new TextFileDelimeters());
        }

        public override string Name => "Deduplicate Rows";

        public OperationElementCollection<ColumnRef> ColumnsKey { get; }

        public string FileNameCompare { get => _fileNameCompare; set => SetAndNotify(ref _fileNameCompare, value); }

        public TextFileDelimeters DelimitersCompare { get; }

        public override bool CanExecute() => base.CanExecute() && ColumnsKey.Count > 0;

        public override IOperationExecutor CreateExecutor(Func<string, DataProfile> resolveProfile)
        {
            return new OperationExecutor_DeduplicateRow(this, resolveProfile);
        }
    }
}
