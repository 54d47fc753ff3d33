/*
 * Defines the commands for browsing a Location folder as static routed commands, each with an icon
 * resource name and help text. They are created once by the static constructor, before first use
 * of the class.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataStream.WPFGUI.Commands;

/// <summary>
/// Owner type for every command here.
/// </summary>
public static class ApplicationExCommands
{
	/// <summary>
	/// Fields are public and mutable, but are set only by the static constructor.
	/// </summary>
	public static RoutedVALMEMEXCommand LocationOpen;
	public static RoutedVALMEMEXCommand LocationClose;
	public static RoutedVALMEMEXCommand LocationRefresh;
	public static RoutedVALMEMEXCommand LocationReveal;
	public static RoutedVALMEMEXCommand LocationCopyPath;
	public static RoutedVALMEMEXCommand LocationCopyPathRelative;
	public static RoutedVALMEMEXCommand LocationRename;
	public static RoutedVALMEMEXCommand LocationDelete;
	// --
	static ApplicationExCommands()
	{
		// Each command is created with a title and this class as owner, then given an icon key and
		// help text.
		LocationOpen = new RoutedVALMEMEXCommand("Open Location", typeof(ApplicationExCommands));
		LocationOpen.ImageResource = "folder-open-filled_2";
		LocationOpen.HelpText = "Open a Location containing folders and files.";

		LocationClose = new RoutedVALMEMEXCommand("Close Location", typeof(ApplicationExCommands));
		LocationClose.ImageResource = "close";
		LocationClose.HelpText = "Close the current Location.";

		LocationRefresh = new RoutedVALMEMEXCommand("Refresh Folder", typeof(ApplicationExCommands));
		LocationRefresh.ImageResource = "symbol-update";
		LocationRefresh.HelpText = "Refresh the sub folders and files contained in the Location folder.";

		LocationReveal = new RoutedVALMEMEXCommand("Reveal Folder in Explorer", typeof(ApplicationExCommands));
		LocationReveal.ImageResource = "open-filled";
		LocationReveal.HelpText = "Open Explorer and move to the selected folder.";

		LocationCopyPath = new RoutedVALMEMEXCommand("Copy Path", typeof(ApplicationExCommands));
		LocationCopyPath.ImageResource = "clipboard-copy";
		LocationCopyPath.HelpText = "Copy the absolute path to the selected folder.";

		LocationCopyPathRelative = new RoutedVALMEMEXCommand("Copy Relative Path", typeof(ApplicationExCommands));
		// An empty icon key is given here, unlike the others.
		LocationCopyPathRelative.ImageResource = string.Empty;
		LocationCopyPathRelative.HelpText = "Copy the path to the selected folder relative to the path of the Location.";

		LocationRename = new RoutedVALMEMEXCommand("Rename File or Folder", typeof(ApplicationExCommands));
		LocationRename.ImageResource = "rename";
		LocationRename.HelpText = "Rename the selected item in the Location.";

		LocationDelete = new RoutedVALMEMEXCommand("Delete File or Folder", typeof(ApplicationExCommands));
		LocationDelete.ImageResource = "symbol-cancel";
		LocationDelete.HelpText = "Delete the selected item from the Location.";
	}
}
