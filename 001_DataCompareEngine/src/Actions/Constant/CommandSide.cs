namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Responsible for populating CommandSide.
    /// </summary>
    public enum CommandSide
    {

        /// <summary>
        /// CommandSide value Left.
        /// </summary>
        Left = 0,

        /// <summary>
        /// CommandSide value Right.
        /// </summary>
        Right = 1,

        /// <summary>
        /// CommandSide value Selected.
        /// </summary>
        Selected = 2

    }

}
