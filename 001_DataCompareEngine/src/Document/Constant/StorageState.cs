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
        Complete,

        /// <summary>
        /// Storage is read and its size is being checked against the licence.
        /// </summary>
        CheckingLicense,

        /// <summary>
        /// Storage is read and is being handed to the view.
        /// </summary>
        Loaded,

        /// <summary>
        /// Storage is open for editing.
        /// </summary>
        Session,

        /// <summary>
        /// Storage could not be read, or not in full.
        /// </summary>
        Invalid,

        NoState,

        AutoSave,

        Save,

        SaveAs,

        SavedError

    }

}
