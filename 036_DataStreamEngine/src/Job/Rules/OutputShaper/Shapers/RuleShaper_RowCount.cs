using DataStream.Engine.Job.Rules.OutputShaper.Shared;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output into targets of RowCount rows each.
    /// </summary>
    public class RuleShaper_RowCount : RuleShaper_Base
    {
        private int _rowCount = 1000;

        public int RowCount { get => _rowCount; set => SetAndNotify(ref _rowCount, value); }
    }
}
