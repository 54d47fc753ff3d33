namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Provides edit scope values.
    /// </summary>
    public enum EditScope
    {

        /// <summary>
        /// EditScope document.
        /// </summary>
        Document,

        /// <summary>
        /// EditScope selection.
        /// </summary>
        Selection
    }

}
