/*
 * Defines commands for showing panels, the guide, data profile editing and closing the message bar
 * or the navigation panel. Each is created in the static constructor with a title, this class as
 * owner, and usually an icon key and help text.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataStream.WPFGUI.Commands;

public static class NavigationExCommands
{
	/// <summary>
	/// Set only by the static constructor.
	/// </summary>
	public static RoutedVALMEMEXCommand ShowSidePanel;
	public static RoutedVALMEMEXCommand ShowPreviewPanel;
	public static RoutedVALMEMEXCommand ShowDataDesigner;
	public static RoutedVALMEMEXCommand ShowGuide;
	public static RoutedVALMEMEXCommand DataProfilesEdit;
	public static RoutedVALMEMEXCommand MessageBarClose;
	public static RoutedVALMEMEXCommand NavigateShowLocations;
	public static RoutedVALMEMEXCommand NavigateCloseCurrent;
	// --
	static NavigationExCommands()
	{		
		// GestureMacros gives this Ctrl+0 by default; its icon key and help text are empty.
		ShowSidePanel = new RoutedVALMEMEXCommand("Show Side Panel", typeof(NavigationExCommands));
		ShowSidePanel.ImageResource = "";
		ShowSidePanel.HelpText = "";

		ShowPreviewPanel = new RoutedVALMEMEXCommand("Show Preview Panel", typeof(NavigationExCommands));
		ShowPreviewPanel.ImageResource = "black-list-filled-computer";
		ShowPreviewPanel.HelpText = "Show the data sources and targets resulting from the current Job configuration.";

		// GestureMacros gives this Ctrl+R by default.
		ShowDataDesigner = new RoutedVALMEMEXCommand("Show Data Designer", typeof(NavigationExCommands));
		ShowDataDesigner.ImageResource = "design-filled";
		ShowDataDesigner.HelpText = "Show the live data designer window.";

		ShowGuide = new RoutedVALMEMEXCommand("Show Guide", typeof(NavigationExCommands));
		ShowGuide.ImageResource = "button-info";
		ShowGuide.HelpText = "Show a quick guide to getting started.";

		// Opens editing of data profiles: delimiters, clipboard formats and file associations.
		DataProfilesEdit = new RoutedVALMEMEXCommand("Edit Data Profiles", typeof(NavigationExCommands));
		DataProfilesEdit.ImageResource = "file-resources-gear-filled";
		DataProfilesEdit.HelpText = "Edit Data Profiles, to customize delimiters (separators), clipboard formats and file associations.";

		// No icon key is set for this command.
		MessageBarClose = new RoutedVALMEMEXCommand("Close Current Message", typeof(NavigationExCommands));
		MessageBarClose.HelpText = "Close the current message displayed in the message bar.";

		NavigateShowLocations = new RoutedVALMEMEXCommand("Show Locations", typeof(NavigationExCommands));
		NavigateShowLocations.ImageResource = "book-open";
		NavigateShowLocations.HelpText = "Show the locations panel.";

		// Shares the close icon with the close commands in the other command classes.
		NavigateCloseCurrent = new RoutedVALMEMEXCommand("Close Navigate Panel", typeof(NavigationExCommands));
		NavigateCloseCurrent.ImageResource = "close";
		NavigateCloseCurrent.HelpText = "Close the Navigate side panel.";
	}
}
