using System.Collections.Generic;
using DataApp.Shared.Engine.DataClean;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Shaper.Interface
{
    /// <summary>
    /// A shaper: names the group each row of a target is written to; every group is written as a
    /// target of its own, and an empty name is the target itself.
    /// </summary>
    public interface ITargetNamer
    {
        /// <summary>
        /// Starts on a cleaned table; the cleaners hold the selectors a shaper may name.
        /// </summary>
        void Initialise(RecordTable table, IEnumerable<DataCleanRules> cleaners);

        string NameRow(RecordRow row);
    }
}
