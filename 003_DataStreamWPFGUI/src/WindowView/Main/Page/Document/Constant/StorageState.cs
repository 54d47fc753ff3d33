namespace DataStream.WPFGUI.WindowView.Main.Page.Document.Constant
{
    /// <summary>
    /// Load and save state of a document model, with None as the default value.
    /// </summary>
    public enum StorageState
    {
        /// <summary>
        /// No document has been provided at all  ( This is the initial state before anything is known )
        /// </summary>
        None,


        /// <summary>
        /// The document model is currently in the process of loading its values
        /// </summary>
        Loading,


        /// <summary>
        /// The document model is currently in the process of saving its values
        /// </summary>
        Saving,


        /// <summary>
        /// The document is loaded and we can confirm that at least 1 page is loaded
        /// </summary>
        Partial,


        /// <summary>
        /// The document is completely loaded and no actions are remaining to complete the load
        /// </summary>
        Complete,



    }
}
