using System;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output into the rows a cleaner's row selector (SelectorID) matches and the rest.
    /// </summary>
    public class RuleShaper_RowFilter : RuleShaper_Base
    {
        private Guid _selectorID = Guid.Empty;

        public Guid SelectorID { get => _selectorID; set => SetAndNotify(ref _selectorID, value); }
    }
}
