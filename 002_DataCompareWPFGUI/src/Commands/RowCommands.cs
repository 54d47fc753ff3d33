/*
 * Defines routed commands for row operations: deleting selected, empty or duplicate rows, and
 * sorting rows ascending or descending or clearing the sort. Each is a static field with a display
 * name, a "Rows:" or "Row:" label and this class as owner.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class RowCommands
    {
        public static RoutedVALMEMEXCommand RowsDelete = new("Delete Rows", "Rows: Delete", typeof(RowCommands))
        {
            ImageResource = "table-row-delete",
            HelpText = "Remove the selected Rows from the current view."
        };
        /// <summary>
        /// The empty and duplicate deletions share one image key, and their help text says both act
        /// on the current view.
        /// </summary>
        public static RoutedVALMEMEXCommand RowsDeleteEmpty = new("Delete Empty Rows", "Rows: Delete - Empty", typeof(RowCommands))
        {
            ImageResource = "table-row_2",
            HelpText = "Delete all the Rows containing no text from the current view."
        };
        public static RoutedVALMEMEXCommand RowsDeleteDuplicate = new("Delete Duplicate Rows", "Rows: Delete - Duplicate", typeof(RowCommands))
        {
            ImageResource = "table-row_2",
            HelpText = "Delete all the Rows that are duplicates of others from the current view."
        };
        /// <summary>
        /// The three sort commands use the sort-az, sort-za and sort-cancel images for ascending,
        /// descending and clear.
        /// </summary>
        public static RoutedVALMEMEXCommand RowSortAscending = new("Sort Row Ascending", "Row: Sort - Ascending", typeof(RowCommands))
        {
            ImageResource = "sort-az",
            HelpText = ""
        };
        public static RoutedVALMEMEXCommand RowSortDescending = new("Sort Row Descending", "Row: Sort - Descending", typeof(RowCommands))
        {
            ImageResource = "sort-za",
            HelpText = ""
        };
        public static RoutedVALMEMEXCommand RowSortClear = new("Clear Row Sort", "Row: Sort - Clear", typeof(RowCommands))
        {
            ImageResource = "sort-cancel",
            HelpText = ""
        };
    }
}
