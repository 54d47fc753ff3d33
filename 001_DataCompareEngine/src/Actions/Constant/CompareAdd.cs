namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Responsible for providing compare add values.
    /// </summary>
    public enum CompareAdd
    {

        /// <summary>
        /// CompareAdd value Empty.
        /// </summary>
        Empty,

        /// <summary>
        /// CompareAdd value Full.
        /// </summary>
        Full,

        /// <summary>
        /// CompareAdd value Key.
        /// </summary>
        Key,

    }

}
