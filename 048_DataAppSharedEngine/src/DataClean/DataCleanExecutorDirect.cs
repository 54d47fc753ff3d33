using System.Collections.Generic;

namespace DataApp.Shared.Engine.DataClean
{
    /// <summary>
    /// An executor working on a table held in memory (a preview), with the cleaners given.
    /// </summary>
    public class DataCleanExecutorDirect : DataCleanExecutor
    {
        public DataCleanExecutorDirect(IEnumerable<DataCleanRules> cleaners) : base(cleaners ?? new DataCleanRules[0])
        {
        }
    }
}
