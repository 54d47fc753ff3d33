using DataApp.Shared.Engine.ExchangeEdit.Interface;

namespace DataApp.Shared.Engine.ExchangeEdit.Configuration
{
    /// <summary>
    /// How a table is written as a Markdown table.
    /// </summary>
    public class ConfigurationMarkdown : IConfiguration
    {
        public bool ReadOnly => true;

        /// <summary>
        /// Writes the column names as the header row; otherwise the header row is left blank.
        /// </summary>
        public bool HasHeader { get; set; } = true;
    }
}
