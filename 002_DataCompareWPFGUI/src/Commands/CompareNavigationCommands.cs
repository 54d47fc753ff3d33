/*
 * Declares the routed commands that move between differences in the compared tables, in three
 * groups: columns, rows and cells. Each group has first, previous, next and last moves plus a
 * command that shows its navigation panel; cells also have above and below moves. The static
 * constructor creates every command once with a display text, a "Navigate: ..." text, an image
 * resource key and a help text. The help texts say each move targets the next matching different
 * item, not merely the adjacent one, so the handlers bound to these commands search the difference
 * set rather than stepping one position.
 */
using System.Windows;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class CompareNavigationCommands
    {
        /// <summary>
        /// Column navigation runs horizontally; its first and last icons are the double left and
        /// right angles.
        /// </summary>
        public static RoutedVALMEMEXCommand GotoColumnFirst;
        public static RoutedVALMEMEXCommand GotoColumnPrevious;
        public static RoutedVALMEMEXCommand GotoColumnNext;
        public static RoutedVALMEMEXCommand GotoColumnLast;
        /// <summary>
        /// The Show...Panel commands in each group open a panel instead of moving, so they sit
        /// beside the moves but behave differently.
        /// </summary>
        public static RoutedVALMEMEXCommand ShowGotoColumnPanel;

        /// <summary>
        /// Row navigation runs vertically, so its images use the up and down angles, while the
        /// column group uses left and right.
        /// </summary>
        public static RoutedVALMEMEXCommand GotoRowFirst;
        public static RoutedVALMEMEXCommand GotoRowPrevious;
        public static RoutedVALMEMEXCommand GotoRowNext;
        public static RoutedVALMEMEXCommand GotoRowLast;
        public static RoutedVALMEMEXCommand ShowGotoRowPanel;

        /// <summary>
        /// The cell group has six moves: first and last, previous and next along the row, and above
        /// and below across rows.
        /// </summary>
        public static RoutedVALMEMEXCommand GotoCellFirst;
        public static RoutedVALMEMEXCommand GotoCellAbove;
        public static RoutedVALMEMEXCommand GotoCellPrevious;
        public static RoutedVALMEMEXCommand GotoCellNext;
        public static RoutedVALMEMEXCommand GotoCellBelow;
        public static RoutedVALMEMEXCommand GotoCellLast;
        public static RoutedVALMEMEXCommand ShowGotoCellPanel;

        /// <summary>
        /// Image keys repeat on purpose across groups. Column First and Cell First both use
        /// "double-angle-left", and Row Previous and Cell Above both use "angle-up", so the menus
        /// show the same arrow for the same direction.
        /// </summary>
        static CompareNavigationCommands()
        {
            // The help text says "first different Column", so this jumps to the first column with
            // a difference, not to column zero.
            CompareNavigationCommands.GotoColumnFirst = new RoutedVALMEMEXCommand("Goto first Column", "Navigate: Column First", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoColumnFirst.ImageResource = "double-angle-left";
            CompareNavigationCommands.GotoColumnFirst.HelpText = "Move to the first different Column.";

            CompareNavigationCommands.GotoColumnPrevious = new RoutedVALMEMEXCommand("Goto previous Column", "Navigate: Column Previous", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoColumnPrevious.ImageResource = "angle-left";
            CompareNavigationCommands.GotoColumnPrevious.HelpText = "Move to the previous different Column.";

            CompareNavigationCommands.GotoColumnNext = new RoutedVALMEMEXCommand("Goto next Column", "Navigate: Column Next", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoColumnNext.ImageResource = "angle-right";
            CompareNavigationCommands.GotoColumnNext.HelpText = "Move to the next different Column.";

            CompareNavigationCommands.GotoColumnLast = new RoutedVALMEMEXCommand("Goto last Column", "Navigate: Column Last", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoColumnLast.ImageResource = "double-angle-right";
            CompareNavigationCommands.GotoColumnLast.HelpText = "Move to the last different Column.";

            // The panel commands use table-specific icons, for example
            // "table-column-arrow-left-right", which sets them apart from the plain arrow moves.
            CompareNavigationCommands.ShowGotoColumnPanel = new RoutedVALMEMEXCommand("Show Goto Column", "Navigate: Show Column Panel", typeof(CompareNavigationCommands));
            CompareNavigationCommands.ShowGotoColumnPanel.ImageResource = "table-column-arrow-left-right";
            CompareNavigationCommands.ShowGotoColumnPanel.HelpText = "Show the navigation Column panel.";

            // Mirrors the column group with rows: first, previous, next and last different row.
            CompareNavigationCommands.GotoRowFirst = new RoutedVALMEMEXCommand("Goto first Row", "Navigate: Row First", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoRowFirst.ImageResource = "double-angle-up";
            CompareNavigationCommands.GotoRowFirst.HelpText = "Move to the first different Row.";

            CompareNavigationCommands.GotoRowPrevious = new RoutedVALMEMEXCommand("Goto previous Row", "Navigate: Row Previous", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoRowPrevious.ImageResource = "angle-up";
            CompareNavigationCommands.GotoRowPrevious.HelpText = "Move to the previous different Row.";

            CompareNavigationCommands.GotoRowNext = new RoutedVALMEMEXCommand("Goto next Row", "Navigate: Row Next", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoRowNext.ImageResource = "angle-down";
            CompareNavigationCommands.GotoRowNext.HelpText = "Move to the next different Row.";

            CompareNavigationCommands.GotoRowLast = new RoutedVALMEMEXCommand("Goto last Row", "Navigate: Row Last", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoRowLast.ImageResource = "double-angle-down";
            CompareNavigationCommands.GotoRowLast.HelpText = "Move to the last different Row.";

            CompareNavigationCommands.ShowGotoRowPanel = new RoutedVALMEMEXCommand("Show Goto Row", "Navigate: Show Row Panel", typeof(CompareNavigationCommands));
            CompareNavigationCommands.ShowGotoRowPanel.ImageResource = "table-row-arrow-up-down";
            CompareNavigationCommands.ShowGotoRowPanel.HelpText = "Show the navigation Row panel.";

            // Cell First and Cell Last use the same double angles as the column group because
            // cells are traversed left to right.
            CompareNavigationCommands.GotoCellFirst = new RoutedVALMEMEXCommand("Goto first Cell", "Navigate: Cell First", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoCellFirst.ImageResource = "double-angle-left";
            CompareNavigationCommands.GotoCellFirst.HelpText = "Move to the first different Cell.";

            // Above and below move vertically to the nearest differing cell, which is why they
            // reuse the row arrows "angle-up" and "angle-down".
            CompareNavigationCommands.GotoCellAbove = new RoutedVALMEMEXCommand("Goto above Cell", "Navigate: Cell Above", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoCellAbove.ImageResource = "angle-up";
            CompareNavigationCommands.GotoCellAbove.HelpText = "Move to the above different Cell.";

            CompareNavigationCommands.GotoCellPrevious = new RoutedVALMEMEXCommand("Goto previous Cell", "Navigate: Cell Previous", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoCellPrevious.ImageResource = "angle-left";
            CompareNavigationCommands.GotoCellPrevious.HelpText = "Move to the previous different Cell.";

            CompareNavigationCommands.GotoCellNext = new RoutedVALMEMEXCommand("Goto next Cell", "Navigate: Cell Next", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoCellNext.ImageResource = "angle-right";
            CompareNavigationCommands.GotoCellNext.HelpText = "Move to the next different Cell.";

            CompareNavigationCommands.GotoCellBelow = new RoutedVALMEMEXCommand("Goto below Cell", "Navigate: Cell Below", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoCellBelow.ImageResource = "angle-down";
            CompareNavigationCommands.GotoCellBelow.HelpText = "Move to the below different Cell.";

            CompareNavigationCommands.GotoCellLast = new RoutedVALMEMEXCommand("Goto last Cell", "Navigate: Cell Last", typeof(CompareNavigationCommands));
            CompareNavigationCommands.GotoCellLast.ImageResource = "double-angle-right";
            CompareNavigationCommands.GotoCellLast.HelpText = "Move to the last different Cell.";

            // Completes the cell group; the cell panel uses "cell-arrow-left-right" rather than a
            // table icon.
            CompareNavigationCommands.ShowGotoCellPanel = new RoutedVALMEMEXCommand("Show Goto Cell", "Navigate: Show Cell Panel", typeof(CompareNavigationCommands));
            CompareNavigationCommands.ShowGotoCellPanel.ImageResource = "cell-arrow-left-right";
            CompareNavigationCommands.ShowGotoCellPanel.HelpText = "Show the navigation Cell panel.";
        }
    }
}
