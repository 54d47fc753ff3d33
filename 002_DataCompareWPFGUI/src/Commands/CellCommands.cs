/*
 * Declares three routed commands for editing the selected cells: overwrite, append and clear, each
 * built once by the static constructor with a display text, a "Cells: ..." text, an image key and
 * a help text.
 */
using System.Windows;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class CellCommands
    {
        public static RoutedVALMEMEXCommand CellsEditOverwrite;
        public static RoutedVALMEMEXCommand CellsEditAppend;
        public static RoutedVALMEMEXCommand CellsClear;

        static CellCommands()
        {
            // The middle argument follows the "Group: Action" form shared by the table command
            // classes, e.g. "Cells: Edit Overwrite".
            CellCommands.CellsEditOverwrite = new RoutedVALMEMEXCommand("Edit Cells - Overwrite", "Cells: Edit Overwrite", typeof(CellCommands));
            CellCommands.CellsEditOverwrite.ImageResource = "rename";
            CellCommands.CellsEditOverwrite.HelpText = "Edit selected cells with content selected.";

            CellCommands.CellsEditAppend = new RoutedVALMEMEXCommand("Edit Cells - Append", "Cells: Edit Append", typeof(CellCommands));
            // Both edit commands reuse the "rename" image key, so only their texts tell them
            // apart.
            CellCommands.CellsEditAppend.ImageResource = "rename";
            CellCommands.CellsEditAppend.HelpText = "Edit selected cells with position at the end of the content.";

            CellCommands.CellsClear = new RoutedVALMEMEXCommand("Clear Cells", "Cells: Clear", typeof(CellCommands));
            CellCommands.CellsClear.ImageResource = "cells-select-group-eraser";
            CellCommands.CellsClear.HelpText = "Clear the content of the selected Cell(s).";
        }
    }
}
