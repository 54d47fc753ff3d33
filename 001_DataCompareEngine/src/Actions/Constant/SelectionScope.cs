namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Provides the various selection scopes.
    /// </summary>
    public enum SelectionScope
    {

        /// <summary>
        /// Selection scope all
        /// </summary>
        All,

        /// <summary>
        /// Selection scope None
        /// </summary>
        None,

        /// <summary>
        /// Selection scope cell
        /// </summary>
        Cell,

        /// <summary>
        /// Selection scope column
        /// </summary>
        Column,

        /// <summary>
        /// Selection scope row
        /// </summary>
        Row

    }

}
