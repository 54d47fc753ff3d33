namespace DataCompare.Engine.Actions.Constant
{

    /// <summary>
    /// Provides the zoom directions.
    /// </summary>
    public enum ZoomDirection
    {

        /// <summary>
        /// Zoom direction in.
        /// </summary>
        In,

        /// <summary>
        /// Zoom direction out.
        /// </summary>
        Out,

        /// <summary>
        /// Zoom level reset to 100%.
        /// </summary>
        Reset
    }

}
