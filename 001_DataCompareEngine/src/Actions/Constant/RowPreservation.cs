namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Provides preservation types for merges.
    /// </summary>
    public enum RowPreservation
    {

        /// <summary>
        /// Preservation type none.
        /// </summary>
        None = 0,

        /// <summary>
        /// Preservation type first.
        /// </summary>
        First = 1,

        /// <summary>
        /// Preservation type last.
        /// </summary>
        Last = 2

    }

}
