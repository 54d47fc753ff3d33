/*
 * Declares the routed commands that copy differences between the two compared tables, in three
 * groups: columns, rows and cells. Each edit acts on the current selection and uses the opposite
 * table as its source or reference. The static constructor builds every command once with a
 * display text, a "Diff Group Action: Kind" text, an image resource key and a help text. Only the
 * texts describe the behaviour; the handlers that carry out these commands are bound elsewhere by
 * command identity.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class CompareEditCommands
    {
        /// <summary>
        /// Column group: the extra columns of the selected side are added to the opposite side,
        /// either empty or with their data, or deleted from the selection.
        /// </summary>
        public static RoutedVALMEMEXCommand ColumnAddExtraEmpty;
        public static RoutedVALMEMEXCommand ColumnAddExtraFull;
        public static RoutedVALMEMEXCommand ColumnDeleteExtra;

        /// <summary>
        /// Row group: missing rows are rows that exist only on the opposite side. They are added
        /// empty, with only their key, or with full data; extra rows are deleted.
        /// </summary>
        public static RoutedVALMEMEXCommand RowAddMissingEmpty;
        public static RoutedVALMEMEXCommand RowAddMissingKey;
        public static RoutedVALMEMEXCommand RowAddMissingFull;
        public static RoutedVALMEMEXCommand RowDeleteExtra;

        /// <summary>
        /// Cell group: missing cells are filled from the opposite side, different cells are updated
        /// to match it, or different cells are deleted.
        /// </summary>
        public static RoutedVALMEMEXCommand CellAddMissing;
        public static RoutedVALMEMEXCommand CellUpdateDifferent;
        public static RoutedVALMEMEXCommand CellDeleteDifferent;

        /// <summary>
        /// Every field is assigned here before first use. Keep the order of construct, image key
        /// and help text when adding a command so that it matches the rest.
        /// </summary>
        static CompareEditCommands()
        {
            // The second text starts with "Diff" and names group, action and kind, e.g. "Diff
            // Column Add: Extra Empty"; the Empty/Full suffix is the only thing that separates it
            // from its sibling.
            CompareEditCommands.ColumnAddExtraEmpty = new RoutedVALMEMEXCommand("Add Extra Columns Empty", "Diff Column Add: Extra Empty", typeof(CompareEditCommands));
            CompareEditCommands.ColumnAddExtraEmpty.ImageResource = "table-column-add";
            CompareEditCommands.ColumnAddExtraEmpty.HelpText = "Add empty extra columns from the current selection to the opposite.";

            CompareEditCommands.ColumnAddExtraFull = new RoutedVALMEMEXCommand("Add Extra Columns with Data", "Diff Column Add: Extra Full", typeof(CompareEditCommands));
            CompareEditCommands.ColumnAddExtraFull.ImageResource = "table-column-add-filled";
            CompareEditCommands.ColumnAddExtraFull.HelpText = "Add filled extra columns from the current selection to the opposite.";

            // Deletion acts only on the current selection, so nothing is taken from the opposite
            // side.
            CompareEditCommands.ColumnDeleteExtra = new RoutedVALMEMEXCommand("Delete Extra Columns", "Diff Column Delete: Extra", typeof(CompareEditCommands));
            CompareEditCommands.ColumnDeleteExtra.ImageResource = "table-column-remove-filled";
            CompareEditCommands.ColumnDeleteExtra.HelpText = "Delete extra columns in the current selection.";

            CompareEditCommands.RowAddMissingEmpty = new RoutedVALMEMEXCommand("Add Missing Rows Empty", "Diff Row Add: Missing Empty", typeof(CompareEditCommands));
            CompareEditCommands.RowAddMissingEmpty.ImageResource = "table-row-add";
            CompareEditCommands.RowAddMissingEmpty.HelpText = "Add empty missing rows to the current selection that exists in the opposite.";

            // The Key variant sits between Empty and Full: the new row gets the key from the
            // opposite side but no other data.
            CompareEditCommands.RowAddMissingKey = new RoutedVALMEMEXCommand("Add Missing Rows with Key", "Diff Row Add: Missing Key", typeof(CompareEditCommands));
            CompareEditCommands.RowAddMissingKey.ImageResource = "table-row-key-filled";
            CompareEditCommands.RowAddMissingKey.HelpText = "Add missing rows with the key to the current selection that exists in the opposite.";

            CompareEditCommands.RowAddMissingFull = new RoutedVALMEMEXCommand("Add Missing Rows with Data", "Diff Row Add: Missing Full", typeof(CompareEditCommands));
            CompareEditCommands.RowAddMissingFull.ImageResource = "table-row-add-filled";
            CompareEditCommands.RowAddMissingFull.HelpText = "Add filled missing rows to the current selection that exists in the opposite.";

            // Delete Extra Rows is the row counterpart of Delete Extra Columns; both remove only
            // what is in the selection.
            CompareEditCommands.RowDeleteExtra = new RoutedVALMEMEXCommand("Delete Extra Rows", "Diff Row Delete: Extra", typeof(CompareEditCommands));
            CompareEditCommands.RowDeleteExtra.ImageResource = "table-row-remove-filled";
            CompareEditCommands.RowDeleteExtra.HelpText = "Delete extra rows in the current selection.";

            CompareEditCommands.CellAddMissing = new RoutedVALMEMEXCommand("Add Missing Cells", "Diff Cell Add: Missing", typeof(CompareEditCommands));
            CompareEditCommands.CellAddMissing.ImageResource = "cell-add-filled";
            CompareEditCommands.CellAddMissing.HelpText = "Add from the opposite missing in the current selection.";

            CompareEditCommands.CellUpdateDifferent = new RoutedVALMEMEXCommand("Update Different Cells", "Diff Cell Update: Different", typeof(CompareEditCommands));
            CompareEditCommands.CellUpdateDifferent.ImageResource = "cell-text-box";
            CompareEditCommands.CellUpdateDifferent.HelpText = "Updates cells in the current selection that are different in the opposite.";

            // Unlike Update Different Cells, this clears the differing cells in the selection
            // instead of copying the opposite values into them.
            CompareEditCommands.CellDeleteDifferent = new RoutedVALMEMEXCommand("Delete Different Cells", "Diff Cell Delete: Different", typeof(CompareEditCommands));
            CompareEditCommands.CellDeleteDifferent.ImageResource = "cell-cancel";
            CompareEditCommands.CellDeleteDifferent.HelpText = "Delete cells in the current selection that are different in the opposite.";
        }
    }
}
