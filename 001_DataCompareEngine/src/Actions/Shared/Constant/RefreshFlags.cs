using System;

namespace DataCompare.Engine.Actions.Shared.Constant
{

    /// <summary>
    /// Provides the various areas that the user interface should be refreshed.
    /// </summary>
    [Flags]
    public enum RefreshFlags
    {

        /// <summary>
        /// Do not refresh the structure ot the grid.
        /// </summary>
        None = 0,

        /// <summary>
        /// The structure of the grid should be refreshed.
        /// </summary>
        StructureChange = 1,

        /// <summary>
        /// The clipboard grid should be refreshed.
        /// </summary>
        RefreshClipboard = 2,

        /// <summary>
        /// The user configuration grids should be refreshed.
        /// </summary>
        RefreshConfiguration = 4,

        /// <summary>
        /// The document state should be checked again.
        /// </summary>
        CheckDocument = 8,

        /// <summary>
        /// A comparison-wide change occurred that requires recomparison.
        /// </summary>
        CompareChange = 16,

        /// <summary>
        /// Stale find data may be released.
        /// </summary>
        MemoryClean = 32

    }
}
