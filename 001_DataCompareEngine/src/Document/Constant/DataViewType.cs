namespace DataCompare.Engine.Document.Constant
{

    /// <summary>
    /// Responsible for populating the DatatViewType.
    /// </summary>
    public enum DataViewType
    {

        /// <summary>
        /// DataViewType value None.
        /// </summary>
        None,

        /// <summary>
        /// DatatViewType value Main.
        /// </summary>
        Main

    }

}
