using System.Collections.Generic;

namespace DataApp.Shared.Engine.DataClean.Helper
{
    public static class DataCleanRulesExtensions
    {
        /// <summary>
        /// With no Cleaners the executor leaves every row as it is.
        /// </summary>
        public static DataCleanExecutor CreateExecutor(this IEnumerable<DataCleanRules> cleaners)
        {
            return new DataCleanExecutor(cleaners);
        }
    }
}
