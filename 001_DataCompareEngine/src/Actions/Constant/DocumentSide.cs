namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Responsible for providing document side values.
    /// </summary>
    public enum DocumentSide
    {

        /// <summary>
        /// DocumentSide value Left.
        /// </summary>
        Left = 0,

        /// <summary>
        /// DocumentSide value Right.
        /// </summary>
        Right = 1

    }

}
