using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    /// <summary>
    /// Splits the output into the rows a cleaner's row selector (SelectorID) matches, kept in the
    /// target, and the rest, written to a target named "_other" after the target's name. Without
    /// the selector in the Job's cleaners every row stays in the target.
    /// </summary>
    public class RuleShaper_RowFilter : RuleShaper_Base
    {
        private Guid _selectorID = Guid.Empty;

        public Guid SelectorID { get => _selectorID; set => SetAndNotify(ref _selectorID, value); }

        public override ITargetNamer CreateNamer() => new NamerRowFilter(SelectorID);

        private class NamerRowFilter : ITargetNamer
        {
            private readonly Guid _selectorID;
            private ProcessorSelectionRow_Base _selector;
            private ProcessorContextDirect _context;

            public NamerRowFilter(Guid selectorID)
            {
                _selectorID = selectorID;
            }

            public void Initialise(RecordTable table, IEnumerable<DataCleanRules> cleaners)
            {
                _context = new ProcessorContextDirect { ViewSource = table };
                _selector = cleaners.SelectMany(cleaner => cleaner.RowSelectors).FirstOrDefault(selector => selector.ID == _selectorID)?.CreateProcessor() as ProcessorSelectionRow_Base;
            }

            public string NameRow(RecordRow row) => _selector == null || _selector.IsRowMatch(_context, row) ? string.Empty : "_other";
        }
    }
}
