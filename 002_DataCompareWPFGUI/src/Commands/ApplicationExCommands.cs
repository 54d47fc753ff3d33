/*
 * Declares eight routed commands for acting on an opened Location (its folders and files):
 * opening, closing, refreshing, revealing in Explorer, copying absolute or relative paths,
 * renaming and deleting. Each command is a public static field built once in the static
 * constructor. The constructor first creates the command from its display text and owner type,
 * then sets an image resource key and a help text. Because the runtime runs the static constructor
 * before any field is first read, every binding that reaches these fields gets a command that is
 * already configured.
 */
using System.Linq;
using System.Windows;
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
    // Application Commands are commands for non table content of the application
    public static class ApplicationExCommands
    {
        /// <summary>
        /// Fields are public and not readonly, so any code can replace a command after the static
        /// constructor has set it.
        /// </summary>
        public static RoutedVALMEMEXCommand LocationOpen;
        public static RoutedVALMEMEXCommand LocationClose;
        public static RoutedVALMEMEXCommand LocationRefresh;
        public static RoutedVALMEMEXCommand LocationReveal;
        public static RoutedVALMEMEXCommand LocationCopyPath;
        public static RoutedVALMEMEXCommand LocationCopyPathRelative;
        public static RoutedVALMEMEXCommand LocationRename;
        public static RoutedVALMEMEXCommand LocationDelete;

        /// <summary>
        /// Builds each command in a fixed three-step pattern: construct, set image key, set help
        /// text; a new command needs all three steps to match the others.
        /// </summary>
        static ApplicationExCommands()
        {
            // This class uses the two-argument constructor (display text, owner type), unlike the
            // table command classes, which also pass a second "Group: Action" text.
            ApplicationExCommands.LocationOpen = new RoutedVALMEMEXCommand("Open Location", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationOpen.ImageResource = "folder-open-filled_2";
            ApplicationExCommands.LocationOpen.HelpText = "Open a Location containing folders and files.";

            ApplicationExCommands.LocationClose = new RoutedVALMEMEXCommand("Close Location", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationClose.ImageResource = "close";
            ApplicationExCommands.LocationClose.HelpText = "Close the current Location.";

            ApplicationExCommands.LocationRefresh = new RoutedVALMEMEXCommand("Refresh Folder", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationRefresh.ImageResource = "symbol-update";
            ApplicationExCommands.LocationRefresh.HelpText = "Refresh the sub folders and files contained in the Location folder.";

            ApplicationExCommands.LocationReveal = new RoutedVALMEMEXCommand("Reveal Folder in Explorer", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationReveal.ImageResource = "open-filled";
            ApplicationExCommands.LocationReveal.HelpText = "Open Explorer and move to the selected folder.";

            ApplicationExCommands.LocationCopyPath = new RoutedVALMEMEXCommand("Copy Path", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationCopyPath.ImageResource = "clipboard-copy";
            ApplicationExCommands.LocationCopyPath.HelpText = "Copy the absolute path to the selected folder.";

            ApplicationExCommands.LocationCopyPathRelative = new RoutedVALMEMEXCommand("Copy Relative Path", typeof(ApplicationExCommands));
            // This is the only command in the class with an empty image key, so it carries no icon
            // name.
            ApplicationExCommands.LocationCopyPathRelative.ImageResource = string.Empty;
            ApplicationExCommands.LocationCopyPathRelative.HelpText = "Copy the path to the selected folder relative to the path of the Location.";

            ApplicationExCommands.LocationRename = new RoutedVALMEMEXCommand("Rename File or Folder", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationRename.ImageResource = "rename";
            ApplicationExCommands.LocationRename.HelpText = "Rename the selected item in the Location.";

            // Delete shares the "symbol-cancel" key with no other command here; its help text
            // names the selected item as the target.
            ApplicationExCommands.LocationDelete = new RoutedVALMEMEXCommand("Delete File or Folder", typeof(ApplicationExCommands));
            ApplicationExCommands.LocationDelete.ImageResource = "symbol-cancel";
            ApplicationExCommands.LocationDelete.HelpText = "Delete the selected item from the Location.";
        }
    }
}
