namespace DataApp.Shared.WPFGUI.ViewWindow.TableEditor.Constant
{
    /// <summary>
    /// Where pasted cells go relative to the selection.
    /// </summary>
    public enum CellPlacement
    {
        /// <summary>
        /// Over the selected cells.
        /// </summary>
        Replace,

        /// <summary>
        /// Before the selection, moving it on.
        /// </summary>
        Insert,

        /// <summary>
        /// After the last row or column.
        /// </summary>
        Append,

        /// <summary>
        /// Over the selected cells, leaving a cell where the pasted value is empty.
        /// </summary>
        Transparent,

        /// <summary>
        /// The same placement as Transparent: Replace, with the replace-all flag set.
        /// </summary>
        ReplaceAll = Transparent
    }
}
