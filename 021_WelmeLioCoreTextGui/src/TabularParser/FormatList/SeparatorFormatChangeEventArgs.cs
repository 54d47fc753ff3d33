namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    /// <summary>
    /// Provides data for the <see cref="SeparatorFormatCollection.SeparatorFormatChange"/> event.
    /// </summary>
    public class SeparatorFormatChangeEventArgs 
    {
        /// <summary>
        /// The change reported.
        /// </summary>
        private readonly SeparatorFormatChangeType _ctChange;

        /// <summary>
        /// The ordinal.
        /// </summary>
        private readonly int _nIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormatChangeEventArgs"/> class.
        /// </summary>
        /// <param name="ctChange">The change.</param>
        public SeparatorFormatChangeEventArgs(SeparatorFormatChangeType ctChange)
            : this(ctChange, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormatChangeEventArgs"/> class.
        /// </summary>
        /// <param name="ctChange">The change.</param>
        /// <param name="nIndex">The index.</param>
        public SeparatorFormatChangeEventArgs(SeparatorFormatChangeType ctChange, int nIndex)
        {
            // An index of -1 means the change is not tied to a single position, as with Reset.
            _ctChange = ctChange;
            _nIndex = nIndex;
        }

        /// <summary>
        /// Gets the change reported.
        /// </summary>
        public SeparatorFormatChangeType Change
        {
            get
            {
                return _ctChange;
            }
        }

        /// <summary>
        /// Gets the ordinal.
        /// </summary>
        public int Index
        {
            get
            {
                // For Removing and Removed this is the index the item had before removal; for
                // Added it is the index after insertion.
                return _nIndex;
            }
        }
    }
}
