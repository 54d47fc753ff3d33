namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Constant
{

    /// <summary>
    /// Responsible the populating the TaskState.
    /// </summary>
    public enum TaskState
    {

        /// <summary>
        /// TaskState value Queued.
        /// </summary>
        Queued,

        /// <summary>
        /// TaskState value Executing.
        /// </summary>
        Executing,

        /// <summary>
        /// TaskState value Complete.
        /// </summary>
        Complete,

        /// <summary>
        /// TaskState value Abandoned.
        /// </summary>
        Abandoned,

        /// <summary>
        /// TaskState value Error.
        /// </summary>
        Error

    }

}
