namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Responsible for populating CompareUpdate.
    /// </summary>
    public enum CompareUpdate
    {

        /// <summary>
        /// CompareUpdate value Missing.
        /// </summary>
        Missing = 0,

        /// <summary>
        /// CompareUpdate value Different.
        /// </summary>
        Different = 1,

    }

}
