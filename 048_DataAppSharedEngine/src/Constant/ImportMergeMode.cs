namespace DataApp.Shared.Engine.Constant
{
    /// <summary>
    /// How imported settings join the ones already held.
    /// </summary>
    public enum ImportMergeMode
    {
        /// <summary>
        /// The imported set replaces the current one.
        /// </summary>
        Replace
    }
}
