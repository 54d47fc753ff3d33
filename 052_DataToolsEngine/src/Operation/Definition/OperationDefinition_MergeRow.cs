using System;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Execution;
using DataTools.Engine.Operation.Interface;

namespace DataTools.Engine.Operation.Definition
{
    /// <summary>
    /// Merges each run of RowCount consecutive rows into one row, joining the cells of a column with
    /// the separator.
    /// </summary>
    public class OperationDefinition_MergeRow : OperationDefinition_Base
    {
        private int _rowCount = 2;
        private string _separator = " ";

        public override string Name => "Merge Rows";

        public int RowCount { get => _rowCount; set => SetAndNotify(ref _rowCount, value); }

        public string Separator { get => _separator; set => SetAndNotify(ref _separator, value); }

        public override bool CanExecute() => base.CanExecute() && _rowCount > 1;

        public override IOperationExecutor CreateExecutor(Func<string, DataProfile> resolveProfile)
        {
            return new OperationExecutor_MergeRow(this, resolveProfile);
        }
    }
}
