namespace DataApp.Shared.Engine.DataClean.Interface
{
    /// <summary>
    /// Where a cleaner comes from: embedded in its owner (a Job), or a file.
    /// </summary>
    public interface ICleanerReference
    {
        bool IsEmbedded { get; }

        /// <summary>
        /// The cleaner's file; for an embedded cleaner, the file of its owner.
        /// </summary>
        string CleanerFileName { get; }

        /// <summary>
        /// The embedded cleaner itself, or the cleaner read from the file.
        /// </summary>
        DataCleanRules OpenCleaner();

        /// <summary>
        /// Set while the cleaner has changes not yet saved.
        /// </summary>
        bool IsDirty { get; set; }
    }
}
