namespace DataCompare.Engine.Document.Events
{

    /// <summary>
    /// Responsible for populating the DocumentChangeAction.
    /// </summary>
    public enum DocumentChangeAction
    {

        /// <summary>
        /// DocumentChangeAction value Added.
        /// </summary>
        Added,

        /// <summary>
        /// DocumentChangeAction value Changed.
        /// </summary>
        Changed,

        /// <summary>
        /// DocumentChangeAction value Removed.
        /// </summary>
        Removed,

        /// <summary>
        /// DocumentChangeAction value Moved.
        /// </summary>
        Moved

    }

}
