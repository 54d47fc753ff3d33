namespace DataCompare.Engine.Document.Constant
{

    /// <summary>
    /// Responsible for populating the StorageState.
    /// </summary>
    public enum StorageState
    {

        /// <summary>
        /// Storage state none.
        /// </summary>
        None,

        /// <summary>
        /// Storage state loading.
        /// </summary>
        Loading,

        /// <summary>
        /// Storage state saving.
        /// </summary>
        Saving,

        /// <summary>
        /// Storage is loaded but incomplete
        /// </summary>
        Partial,

        /// <summary>
        /// Storage is loaded and complete.
        /// </summary>
        Complete

    }

}
