using System;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Types;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output by the value of a column (a cleaner's column selector): one target per
    /// value, or per part of the value (FieldPart).
    /// </summary>
    public class RuleShaper_ColumnValue : RuleShaper_Base
    {
        private Guid _selectorID = Guid.Empty;
        private SecondaryFieldTypes _fieldPart = SecondaryFieldTypes.Full;

        public Guid SelectorID { get => _selectorID; set => SetAndNotify(ref _selectorID, value); }

        public SecondaryFieldTypes FieldPart { get => _fieldPart; set => SetAndNotify(ref _fieldPart, value); }
    }
}
