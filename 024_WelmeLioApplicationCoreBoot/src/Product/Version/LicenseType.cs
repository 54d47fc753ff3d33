namespace WelmeLio.ApplicationCore.Boot.Product.Version
{
    /// <summary>
    /// The various types of known license types.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// No license type
        /// </summary>
        None,
        /// <summary>
        /// A free license (for a very limited app)
        /// </summary>
        Free,
        /// <summary>
        /// An evaluation license
        /// </summary>
        Evaluation,
        /// <summary>
        /// A personal license
        /// </summary>
        Personal,
        /// <summary>
        /// A professional license
        /// </summary>
        Professional
    }
}
