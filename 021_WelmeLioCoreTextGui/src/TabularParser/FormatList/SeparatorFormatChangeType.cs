namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    /// <summary>
    /// Enumerates the changes to bound collections.
    /// </summary>
    public enum SeparatorFormatChangeType
    {
        /// <summary>
        /// An item was added.
        /// </summary>
        Added,

        /// <summary>
        /// An item is about to be removed.
        /// </summary>
        Removing,

        /// <summary>
        /// An item was removed.
        /// </summary>
        Removed,

        /// <summary>
        /// An item has changed.
        /// </summary>
        Changed,

        /// <summary>
        /// The collection was replaced.
        /// </summary>
        Reset
    }
}
