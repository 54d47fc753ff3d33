namespace WelmeLio.Core.Data.Schema.Constants
{
    /// <summary>
    /// Stored as a byte, so no more than 256 values fit.
    /// </summary>
    public enum ConversionResult : byte
    {
        /// <summary>
        /// No issues. Success.
        /// </summary>
        Success,
        /// <summary>
        /// Required change is there.
        /// </summary>
        Required,
        /// <summary>
        /// Likely a type mismatch. Will not work without massive reprogramming.
        /// </summary>
        BadCast,
        /// <summary>
        /// target is too small for the source. Will result in an overflow/truncation
        /// </summary>
        Truncation
    }
}
