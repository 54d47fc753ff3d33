using DataApp.Shared.Engine.ExchangeEdit.Interface;

namespace DataApp.Shared.Engine.ExchangeEdit.Configuration
{
    /// <summary>
    /// How a table is written as an HTML table.
    /// </summary>
    public class ConfigurationHTML : IConfiguration
    {
        public bool ReadOnly => true;

        /// <summary>
        /// Writes the column names as a header row.
        /// </summary>
        public bool HasHeader { get; set; } = true;
    }
}
