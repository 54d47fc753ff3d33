/*
 * Declares two routed commands for column structure, renaming one column and deleting the selected
 * columns, each set up once in the static constructor.
 */
using System.Windows;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class ColumnCommands
    {
        public static RoutedVALMEMEXCommand ColumnRename;
        public static RoutedVALMEMEXCommand ColumnsDelete;

        static ColumnCommands()
        {
            ColumnCommands.ColumnRename = new RoutedVALMEMEXCommand("Rename Column", "Column: Rename", typeof(ColumnCommands));
            ColumnCommands.ColumnRename.ImageResource = "rename";
            ColumnCommands.ColumnRename.HelpText = "Rename the selected Column.";

            // The group text is plural ("Columns: Delete") because this command acts on every
            // column in the selection, while rename targets one.
            ColumnCommands.ColumnsDelete = new RoutedVALMEMEXCommand("Delete Column(s)", "Columns: Delete", typeof(ColumnCommands));
            ColumnCommands.ColumnsDelete.ImageResource = "table-column-delete";
            ColumnCommands.ColumnsDelete.HelpText = "Delete the Columns included in the current selection.";
        }
    }
}
