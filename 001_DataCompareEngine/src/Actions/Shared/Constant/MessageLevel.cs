namespace DataCompare.Engine.Actions.Shared.Constant
{

    /// <summary>
    /// Provides the various message levels for information reported back.
    /// </summary>
    public enum MessageLevel
    {

        /// <summary>
        /// Message level value none.
        /// </summary>
        None = 0,

        /// <summary>
        /// Message level value information.
        /// </summary>
        Information = 1,

        /// <summary>
        /// Message level value Success.
        /// </summary>
        Success = 2,

        /// <summary>
        /// Message level value warning.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// Message level value error.
        /// </summary>
        Error = 4

    }

}
