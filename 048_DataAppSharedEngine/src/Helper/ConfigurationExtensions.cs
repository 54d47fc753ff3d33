using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.TextTable.Shared;

namespace DataApp.Shared.Engine.Helper
{
    /// <summary>
    /// The standard configurations for loading files and for copying and pasting through the
    /// clipboard.
    /// </summary>
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Comma separated, double quoted, with a header row.
        /// </summary>
        public static IConfiguration CreateDefault_LoadCSV()
        {
            return new ConfigurationCSV
            {
                Delimeters = DelimeterSet.CreateCSV(),
                DelimetersProfile = DelimeterSet.CreateCSV(),
                HasHeader = true
            };
        }

        /// <summary>
        /// Tab separated without a header row, as other programs paste cells.
        /// </summary>
        public static IConfiguration CreateDefault_CopyCSV()
        {
            return new ConfigurationCSV
            {
                Delimeters = DelimeterSet.CreateTSV(),
                DelimetersProfile = DelimeterSet.CreateTSV(),
                HasHeader = false
            };
        }

        /// <summary>
        /// Tab separated without a header row, as other programs copy cells.
        /// </summary>
        public static IConfiguration CreateDefault_PasteCSV()
        {
            return new ConfigurationCSV
            {
                Delimeters = DelimeterSet.CreateTSV(),
                DelimetersProfile = DelimeterSet.CreateTSV(),
                HasHeader = false
            };
        }

        /// <summary>
        /// A copy for reading pasted text: pasted cells have no header row. Other configurations
        /// are returned as they are.
        /// </summary>
        public static IConfiguration AdaptForPaste(this IConfiguration configuration)
        {
            if (configuration is ConfigurationCSV configCSV)
            {
                ConfigurationCSV copy = (ConfigurationCSV)configCSV.Clone();
                copy.HasHeader = false;
                return copy;
            }

            return configuration;
        }
    }
}
