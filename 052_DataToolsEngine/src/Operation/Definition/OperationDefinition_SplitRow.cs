/*
 * Holds the settings of a row split: the columns written to each output and the SplitShape that
 * decides which rows go to which part. The shape is owned by this operation, so changes inside it
 * are reported here. CreateExecutor passes the definition to OperationExecutor_SplitRow.
 */
using System;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Execution;
using DataTools.Engine.Operation.Interface;

namespace DataTools.Engine.Operation.Definition
{
    /// <summary>
    /// Splits the rows of the source over several output files, shaped by SplitShape; only the
    /// output columns are written.
    /// </summary>
    public class OperationDefinition_SplitRow : OperationDefinition_Base
    {
        private SplitShape_Base _splitShape;

        public OperationDefinition_SplitRow()
        {
            ColumnsOutput = new OperationElementCollection<ColumnRef>(this, nameof(ColumnsOutput));
        }

        public override string Name => "Split Rows";

        public OperationElementCollection<ColumnRef> ColumnsOutput { get; }

        public SplitShape_Base SplitShape
        {
            get => _splitShape;
            set
            {
                // The old shape is detached first so it stops reporting to this operation. The new
                // one is owned before SetAndNotify compares and stores it, so setting the same
                // shape again leaves it owned.
                _splitShape?.SetOwner(null);
                SetAndNotify(ref _splitShape, Own(value));
            }
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && ColumnsOutput.Count > 0 && _splitShape != null && _splitShape.CanExecute();
        }

        public override IOperationExecutor CreateExecutor(Func<string, DataProfile> resolveProfile)
        {
            return new OperationExecutor_SplitRow(this, resolveProfile);
        }
    }
}
