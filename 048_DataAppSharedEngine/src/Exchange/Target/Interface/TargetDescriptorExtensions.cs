using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    public static class TargetDescriptorExtensions
    {
        /// <summary>
        /// Writes a whole table through targets of the descriptor: one for each group its shaper
        /// names (in the order first named), or one for the target itself. A target is closed as
        /// unsuccessful when a row fails. The cleaners hold the selectors a shaper names.
        /// </summary>
        public static void WriteTable(this ITargetDescriptor targetDescriptor, RecordTable table, IEnumerable<DataCleanRules> cleaners = null, NameValueBagObject valueBag = null, ILogTarget logTarget = null)
        {
            ITargetNamer shaper = targetDescriptor.Shaper;
            shaper?.Initialise(table, cleaners ?? Enumerable.Empty<DataCleanRules>());

            List<KeyValuePair<string, List<RecordRow>>> groups = new List<KeyValuePair<string, List<RecordRow>>>();
            if (shaper == null)
                groups.Add(new KeyValuePair<string, List<RecordRow>>(string.Empty, table.Rows.Cast<RecordRow>().ToList()));
            else
            {
                foreach (var group in table.Rows.Cast<RecordRow>().GroupBy(row => shaper.NameRow(row) ?? string.Empty))
                    groups.Add(new KeyValuePair<string, List<RecordRow>>(group.Key, group.ToList()));
            }

            foreach (var group in groups)
            {
                ITarget target = targetDescriptor.CreateTarget(group.Key, valueBag, logTarget);
                bool successful = false;
                target.Open(table.Columns);
                try
                {
                    foreach (RecordRow row in group.Value)
                    {
                        target.WriteRow(table.Columns, row);
                    }
                    successful = true;
                }
                finally
                {
                    target.Close(table.Columns, successful);
                }
            }
        }
    }
}
