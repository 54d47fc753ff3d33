/*
 * Holds eight shared routed commands, each created once by the static constructor. They cover
 * moving a document to a window, reopening recent locations or files, copying with a profile,
 * jumping to the selected cell, column or row in another view, and showing a debug window. Callers
 * read the public static fields. C# runs the static constructor before the first access to any of
 * them, so normal reads always see an assigned instance.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
	public static class DirectCommands
	{
		#region Routed Commands

		public static RoutedVALMEMEXCommand DocumentMoveTo;

		public static RoutedVALMEMEXCommand OpenRecentLocation;

		public static RoutedVALMEMEXCommand OpenRecentFile;

		public static RoutedVALMEMEXCommand CopyOther;

		public static RoutedVALMEMEXCommand ViewNavigateCell;

		public static RoutedVALMEMEXCommand ViewNavigateColumn;

		public static RoutedVALMEMEXCommand ViewNavigateRow;

		public static RoutedVALMEMEXCommand DebugWindow;

		#endregion Routed Commands

		#region Constructors

		/// <summary>
		/// Each command gets a label, a second name string, this class as owner type, and help
		/// text. ImageResource is set only for DocumentMoveTo and the three ViewNavigate commands,
		/// so the other four keep whatever default the command type gives.
		/// </summary>
		static DirectCommands()
		{
			DocumentMoveTo = new RoutedVALMEMEXCommand("Move Document To", "Document: Move To", typeof(DirectCommands))
			{ ImageResource = "window-spreadsheet-export", HelpText = "Move an existing Document to a Window." };

			OpenRecentLocation = new RoutedVALMEMEXCommand("Open Recent Location", "Location: Open Recent", typeof(DirectCommands))
			{ HelpText = "Open the previously opened Location." };

			// OpenRecentFile and CopyOther pass a bare identifier as the second string, unlike the
			// 'Group: Action' form the other six use.
			OpenRecentFile = new RoutedVALMEMEXCommand("Open Recent File", "OpenRecentFile", typeof(DirectCommands))
			{ HelpText = "Open the previously opened file." };

			CopyOther = new RoutedVALMEMEXCommand("Copy Other", "CopyOther", typeof(DirectCommands))
			{ HelpText = "Copy the current selection to the clipboard using the selected Profile." };

			// The three ViewNavigate commands follow one pattern: a 'Navigate: View - X' name, an
			// export-style image key and matching help text, with X being Cell, Column or Row.
			ViewNavigateCell = new RoutedVALMEMEXCommand("Move to Cell View", "Navigate: View - Cell", typeof(DirectCommands))
			{ ImageResource = "cell-export", HelpText = "Move to the selected cell in another view." };

			ViewNavigateColumn = new RoutedVALMEMEXCommand("Move to Column View", "Navigate: View - Column", typeof(DirectCommands))
			{ ImageResource = "table-column-export", HelpText = "Move to the selected column in another view." };

			ViewNavigateRow = new RoutedVALMEMEXCommand("Move to Row View", "Navigate: View - Row", typeof(DirectCommands))
			{ ImageResource = "table-row-export", HelpText = "Move to the selected row in another view." };

			DebugWindow = new RoutedVALMEMEXCommand("Debug Window", "Debug Window: Show", typeof(DirectCommands))
			{ HelpText = "Show window for debug purposes."};
		}

		#endregion Constructors
	}
}
