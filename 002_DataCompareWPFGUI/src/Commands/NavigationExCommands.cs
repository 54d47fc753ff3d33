/*
 * Defines shared routed commands for navigation. They open the profile editor, document list and
 * command palette, close the message bar, move input focus between the grid and the side panels,
 * step through documents and views, and show or close the Navigate, Detail and Activity panels.
 * Each is a static field created once with a display name, most also with a label of the form
 * "Area: Action", and this class as owner. An object initializer then gives it an image resource
 * key and help text.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    public static class NavigationExCommands
    {
        /// <summary>
        /// The only command here built without the "Area: Action" label, passing just the display
        /// name and the owner type.
        /// </summary>
        public static RoutedVALMEMEXCommand DataProfilesEdit = new("Edit Data Profiles", typeof(NavigationExCommands))
        {
            ImageResource = "file-resources-gear-filled",
            HelpText = "Edit Data Profiles, to customize delimiters (separators), clipboard formats and file associations."
        };

        public static RoutedVALMEMEXCommand CommandDocumentFindShow = new("Show Document List", "Document List: Show", typeof(NavigationExCommands))
        {
            ImageResource = "document-type-spreadsheet-find-filled",
            HelpText = "Search and open available documents."
        };
        public static RoutedVALMEMEXCommand CommandExecuteShow = new("Show Command Palette", "Command Palette: Show", typeof(NavigationExCommands))
        {
            ImageResource = "application-console-filled-execute-filled",
            HelpText = "Search and execute available commands."
        };
        /// <summary>
        /// Has no image resource key, unlike every other command in this class.
        /// </summary>
        public static RoutedVALMEMEXCommand MessageBarClose = new("Close Current Message", "Message Bar: Close", typeof(NavigationExCommands))
        {
            HelpText = "Close the current message displayed in the message bar."
        };
        /// <summary>
        /// The four Activate Area commands share one pattern and use image keys named after
        /// positions: top for the grid, and left, right and bottom for the Navigation, Properties
        /// and Activity panels.
        /// </summary>
        public static RoutedVALMEMEXCommand ActivateAreaGrid = new("Activate Grid", "Activate Area: Grid", typeof(NavigationExCommands))
        {
            ImageResource = "position-top",
            HelpText = "Switch input focus to the document grid."
        };
        public static RoutedVALMEMEXCommand ActivateAreaNavigationPanel = new("Activate Navigation Panel", "Activate Area: Navigation Panel", typeof(NavigationExCommands))
        {
            ImageResource = "position-left",
            HelpText = "Switch input focus to the Navigation Panel."
        };
        public static RoutedVALMEMEXCommand ActivateAreaPropertiesPanel = new("Activate Properties Panel", "Activate Area: Properties Panel", typeof(NavigationExCommands))
        {
            ImageResource = "position-right",
            HelpText = "Switch input focus to the Properties Panel."
        };
        public static RoutedVALMEMEXCommand ActivateAreaActivityPanel = new("Activate Activity Panel", "Activate Area: Activity Panel", typeof(NavigationExCommands))
        {
            ImageResource = "position-bottom",
            HelpText = "Switch input focus to the Activity Panel."
        };
        /// <summary>
        /// Previous and next document form a pair with left and right arrow images. The view
        /// commands below follow the same pattern with up and down arrows, plus one command that
        /// returns to the main view.
        /// </summary>
        public static RoutedVALMEMEXCommand NavigateDocumentPrevious = new("Move Previous Document", "Navigate: Document - Previous", typeof(NavigationExCommands))
        {
            ImageResource = "document-spreadsheet-arrow-left",
            HelpText = "Switch to the previous open document."
        };
        public static RoutedVALMEMEXCommand NavigateDocumentNext = new("Move Next Document", "Navigate: Document - Next", typeof(NavigationExCommands))
        {
            ImageResource = "document-spreadsheet-arrow-right",
            HelpText = "Switch to the next open document."
        };
        public static RoutedVALMEMEXCommand NavigateViewMain = new("Move Main View", "Navigate: View - Main", typeof(NavigationExCommands))
        {
            ImageResource = "document-type-spreadsheet",
            HelpText = "Switch to the main view."
        };
        public static RoutedVALMEMEXCommand NavigateViewPrevious = new("Move Previous View", "Navigate: View - Previous", typeof(NavigationExCommands))
        {
            ImageResource = "table-arrow-up_2",
            HelpText = "Switch to the previous view."
        };
        public static RoutedVALMEMEXCommand NavigateViewNext = new("Move Next View", "Navigate: View - Next", typeof(NavigationExCommands))
        {
            ImageResource = "table-arrow-down_2",
            HelpText = "Switch to the next view."
        };

        /// <summary>
        /// The Navigate group has one command to show the locations panel and one to close the
        /// Navigate side panel.
        /// </summary>
        public static RoutedVALMEMEXCommand NavigateShowLocations = new("Show Locations", "Navigate : Show - Locations", typeof(NavigationExCommands))
        {
            ImageResource = "book-open",
            HelpText = "Show the locations panel."
        };
        public static RoutedVALMEMEXCommand NavigateCloseCurrent = new("Close Navigate Panel", "Navigate: Close", typeof(NavigationExCommands))
        {
            ImageResource = "close",
            HelpText = "Close the Navigate side panel."
        };
        /// <summary>
        /// The Detail group shows document properties, the cell view or the command list, and
        /// closes the Detail panel. Its close command reuses the "close" image shared with the
        /// Navigate and Activity close commands.
        /// </summary>
        public static RoutedVALMEMEXCommand DetailShowDocumentProperties = new("Show Document Properties", "Detail: Show - Document Properties", typeof(NavigationExCommands))
        {
            ImageResource = "document-info-filled",
            HelpText = "Show details about the current document, including Profiles, delimiters (separators), and text encoding."
        };
        public static RoutedVALMEMEXCommand DetailShowCellView = new("Show Cell View", "Detail: Show - Cell View", typeof(NavigationExCommands))
        {
            ImageResource = "table-cell",
            HelpText = "Show a large multiline editable view of the cell for larger content, or an HTML preview if relevant."
        };
        public static RoutedVALMEMEXCommand DetailShowCommandList = new("Show Command List", "Detail: Show - Command List", typeof(NavigationExCommands))
        {
            ImageResource = "application-console",
            HelpText = "List and search all available commands."
        };
        public static RoutedVALMEMEXCommand DetailCloseCurrent = new("Close Detail Panel", "Detail: Close", typeof(NavigationExCommands))
        {
            ImageResource = "close",
            HelpText = "Close the Detail side panel."
        };
        /// <summary>
        /// The Activity group opens the Search, Replace or Sort panel and closes the current one.
        /// </summary>
        public static RoutedVALMEMEXCommand ActivityShowSearch = new("Show Search Panel", "Activity: Shown - Search", typeof(NavigationExCommands))
        {
            ImageResource = "find",
            HelpText = "Open the Search Panel."
        };
        public static RoutedVALMEMEXCommand ActivityShowReplace = new("Show Replace Panel", "Activity: Shown - Replace", typeof(NavigationExCommands))
        {
            ImageResource = "replace",
            HelpText = "Open the Replace Panel."
        };
        public static RoutedVALMEMEXCommand ActivityShowSort = new("Show Sort Panel", "Activity: Shown - Sort", typeof(NavigationExCommands))
        {
            ImageResource = "sort-custom_2",
            HelpText = "Open the Sort Panel."
        };
        public static RoutedVALMEMEXCommand ActivityCloseCurrent = new("Close Current Activity", "Activity : Close", typeof(NavigationExCommands))
        {
            ImageResource = "close",
            HelpText = "Close the current Activity panel."
        };
    }
}
