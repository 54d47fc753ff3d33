namespace HTMLCleaner.Engine.RuleEngine
{
    /// <summary>
    /// Output switches of a cleaner, handed to the FilterCleaner that follows the SourceCleaner.
    /// </summary>
    public class FormattingOptions
    {
        public bool RemoveEmpty { get; set; }

        public bool RemoveComments { get; set; }
    }
}
