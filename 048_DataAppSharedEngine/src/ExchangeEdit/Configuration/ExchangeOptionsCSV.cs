namespace DataApp.Shared.Engine.ExchangeEdit.Configuration
{
    /// <summary>
    /// Options for reading delimited text whose format is not known in advance.
    /// </summary>
    public class ExchangeOptionsCSV
    {
        /// <summary>
        /// Detect the field separator from the text.
        /// </summary>
        public bool AutoDetectEnabled { get; set; }

        /// <summary>
        /// Keep the profile's quote characters when the separator is detected.
        /// </summary>
        public bool UseProfileOpenClose { get; set; }

        /// <summary>
        /// Keep the profile's escape character when the separator is detected.
        /// </summary>
        public bool UseProfileEscape { get; set; }

        /// <summary>
        /// Largest cell, in kilobytes.
        /// </summary>
        public int MaxCellSize { get; set; }

        public static ExchangeOptionsCSV Default()
        {
            return new ExchangeOptionsCSV
            {
                AutoDetectEnabled = true,
                UseProfileOpenClose = true,
                UseProfileEscape = false,
                MaxCellSize = 128
            };
        }
    }
}
