namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// Represents a bounded DateTime part
    /// </summary>
    internal struct DateTimeTextPart
    {
        /// <summary>
        /// Locates one date part within the formatted text by its start offset and length.
        /// </summary>
        public DateTimePart Part;
        public int Start;
        public int Length;
    }
}
