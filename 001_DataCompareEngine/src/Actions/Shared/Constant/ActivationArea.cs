namespace DataCompare.Engine.Actions.Shared.Constant
{

    /// <summary>
    /// Provides the various main regions or panels of the application.
    /// </summary>
    public enum ActivationArea
    {

        /// <summary>
        /// Activation area value none.
        /// </summary>
        None = 0,

        /// <summary>
        /// Activation area value Grid.
        /// </summary>
        Grid = 1,

        /// <summary>
        /// Activation area value Super.
        /// </summary>
        SuperPanel = 2,

        /// <summary>
        /// Activation area value Sub.
        /// </summary>
        SubPanel = 3,

        /// <summary>
        /// Activation area value Activity.
        /// </summary>
        ActivityPanel = 4,

        /// <summary>
        ///  Activation area value Row / Column.
        /// </summary>
        RowColumn = 5

    }

}
