/*
 * Declares two routed commands that freeze and unfreeze columns in the view; they change how
 * columns are shown, not the data. The static constructor sets each one up once.
 */
using System.Windows;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class ColumnViewCommands
    {
        public static RoutedVALMEMEXCommand ColumnsViewFreeze;
        public static RoutedVALMEMEXCommand ColumnsViewUnFreeze;

        static ColumnViewCommands()
        {
            // Freezing covers every column up to and including the selected one, so the selected
            // column sets where the frozen area ends.
            ColumnViewCommands.ColumnsViewFreeze = new RoutedVALMEMEXCommand("Freeze Columns", "Columns View: Freeze", typeof(ColumnViewCommands));
            ColumnViewCommands.ColumnsViewFreeze.ImageResource = "danger-cold";
            ColumnViewCommands.ColumnsViewFreeze.HelpText = "Freeze the Columns up to and including the selected Column in the current view.";

            // Unfreeze takes no column position; it removes all frozen columns at once.
            ColumnViewCommands.ColumnsViewUnFreeze = new RoutedVALMEMEXCommand("Unfreeze Columns", "Columns View: Unfreeze", typeof(ColumnViewCommands));
            ColumnViewCommands.ColumnsViewUnFreeze.ImageResource = "danger-cold-cancel";
            ColumnViewCommands.ColumnsViewUnFreeze.HelpText = "Remove all frozen Column(s).";
        }
    }
}
