namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.Constants
{
    /// <summary>
    /// Represents the mode that the manage files dialog operates in to allow file selection or file management.
    /// </summary>
    public enum ManageMode
    {
        /// <summary>
        /// Directory is used to select a file with the intent of opening.
        /// </summary>
        Open = 0,

        /// <summary>
        /// Directory is used to select or enter a file for creation.
        /// </summary>
        Save = 1,

        /// <summary>
        /// Directory is used to manage files, create, edit, or delete.
        /// </summary>
        Manage = 2
    }
}
