namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Responsible for providing navigation types.
    /// </summary>
    public enum NavigationType
    {

        /// <summary>
        /// NavigationType value none.
        /// </summary>
        None = 0,

        /// <summary>
        /// NavigationType value first.
        /// </summary>
        First = 1,

        /// <summary>
        /// NavigationType value previous.
        /// </summary>
        Previous = 2,

        /// <summary>
        /// NavigationType value next.
        /// </summary>
        Next = 3,

        /// <summary>
        /// NavigationType value last
        /// </summary>
        Last = 4,

        /// <summary>
        /// NavigationType value above.
        /// </summary>
        Above = 5,

        /// <summary>
        /// NavigationType value below
        /// </summary>
        Below = 6
    }

}
