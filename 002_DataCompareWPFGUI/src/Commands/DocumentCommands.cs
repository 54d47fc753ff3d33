/*
 * Defines the shared routed commands for managing compares and documents. They cover creating,
 * opening, closing and saving compares; opening, sending, saving, reloading, locking and importing
 * documents; and copying a document's name or paths. All twenty-four are public static fields
 * assigned once in the static constructor. C# runs that constructor before the first access to any
 * member, so bindings that read these fields get built instances. Each command is built from a
 * label, a 'Group: Action' name string, an owner type, an image resource key and help text.
 * Several commands share one image key, so the key alone does not identify a command.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
	public static class DocumentCommands
	{
		#region Routed Commands

		/// <summary>
		/// Built with CompareNavigationCommands as its owner type, while every other command in
		/// this class passes DocumentCommands.
		/// </summary>
		public static RoutedVALMEMEXCommand ClearCompare;

		public static RoutedVALMEMEXCommand CompareNew;

		public static RoutedVALMEMEXCommand CompareOpen;

		public static RoutedVALMEMEXCommand CompareClose;

		public static RoutedVALMEMEXCommand CompareSaveAll;

		/// <summary>
		/// The three close-all variants differ, per their help text, in what they keep open:
		/// nothing, the current compare, or compares with unsaved changes.
		/// </summary>
		public static RoutedVALMEMEXCommand CompareCloseAll;

		public static RoutedVALMEMEXCommand CompareCloseAllExclusive;

		public static RoutedVALMEMEXCommand CompareCloseAllSaved;

		/// <summary>
		/// New From Clipboard creates a fresh Document, while DocumentImportClipboard pastes into
		/// an existing one with custom parsing.
		/// </summary>
		public static RoutedVALMEMEXCommand DocumentNewClipboard;

		public static RoutedVALMEMEXCommand DocumentNewImport;

		public static RoutedVALMEMEXCommand DocumentImportClipboard;

		public static RoutedVALMEMEXCommand DocumentOpen;

		public static RoutedVALMEMEXCommand DocumentClose;

		/// <summary>
		/// Send Left and Send Right reuse the folder-open-filled image key of DocumentOpen.
		/// </summary>
		public static RoutedVALMEMEXCommand DocumentSendLeft;

		public static RoutedVALMEMEXCommand DocumentSendRight;

		public static RoutedVALMEMEXCommand DocumentSave;

		public static RoutedVALMEMEXCommand DocumentSaveAs;

		/// <summary>
		/// Reload and Refresh differ in scope per their help text: Reload resets all changes, while
		/// Refresh reloads only where rows and columns match.
		/// </summary>
		public static RoutedVALMEMEXCommand DocumentReload;

		public static RoutedVALMEMEXCommand DocumentRefresh;

		/// <summary>
		/// Lock and Unlock form a pair that switches the current Document between read-only and
		/// editable.
		/// </summary>
		public static RoutedVALMEMEXCommand DocumentLock;

		public static RoutedVALMEMEXCommand DocumentUnlock;

		/// <summary>
		/// The three copy commands share the clipboard-copy image key and differ, by their labels,
		/// in the text they copy: the name, the path, or the full file path.
		/// </summary>
		public static RoutedVALMEMEXCommand DocumentCopyName;

		public static RoutedVALMEMEXCommand DocumentCopyPath;

		public static RoutedVALMEMEXCommand DocumentCopyFilePath;

		#endregion Routed Commands

		#region Constructors

		/// <summary>
		/// Assignment order here differs from declaration order; for example, CompareCloseAll is
		/// built before CompareSaveAll. Each field is set independently, so the order has no effect
		/// on the result.
		/// </summary>
		static DocumentCommands()
		{
			ClearCompare = new RoutedVALMEMEXCommand("Clear compare", "Compare: Clear", typeof(CompareNavigationCommands))
			{ ImageResource = "review-compare-remove", HelpText = "Clear the current compare." };

			CompareNew = new RoutedVALMEMEXCommand("New Compare", "Compare: New", typeof(DocumentCommands))
			{ ImageResource = "file-compare-by-content-new", HelpText = "Create a new, empty Compare." };

			CompareOpen = new RoutedVALMEMEXCommand("Open Compare", "Compare: Open", typeof(DocumentCommands))
			{ ImageResource = "file-compare-by-content-folder-filled", HelpText = "Open an existing Compare." };

			CompareClose = new RoutedVALMEMEXCommand("Close Compare", "Compare: Close", typeof(DocumentCommands))
			{ ImageResource = "close", HelpText = "Close the current Compare." };

			CompareCloseAll = new RoutedVALMEMEXCommand("Close All Compares", "Compare: Close - All", typeof(DocumentCommands))
			{ ImageResource = "close-all", HelpText = "Close all open Compares." };

			CompareCloseAllExclusive = new RoutedVALMEMEXCommand("Close All Compares except current", "Compare: Close - All Exclusive", typeof(DocumentCommands))
			{ ImageResource = "close-all-document", HelpText = "Close all open Compares excluding the current one." };

			CompareCloseAllSaved = new RoutedVALMEMEXCommand("Close All Compares that are saved", "Compare: Close - All Saved", typeof(DocumentCommands))
			{ ImageResource = "close-all-save", HelpText = "Close all open Compares that have no unsaved changes." };

			// The only command whose name string uses the plural group 'Compares' rather than
			// 'Compare'.
			CompareSaveAll = new RoutedVALMEMEXCommand("Save All", "Compares: Save All", typeof(DocumentCommands))
			{ ImageResource = "save-all-filled", HelpText = "Save all the currently open Compares." };

			DocumentNewClipboard = new RoutedVALMEMEXCommand("New From Clipboard", "Document: New - Clipboard", typeof(DocumentCommands))
			{ ImageResource = "folder-open-filled-clipboard", HelpText = "Create a new Document from the contents of the Clipboard." };

			DocumentNewImport = new RoutedVALMEMEXCommand("New From Import", "Document: New - Import", typeof(DocumentCommands))
			{ ImageResource = "import-from-csv", HelpText = "Create a new Document from the Import." };

			DocumentImportClipboard = new RoutedVALMEMEXCommand("Import Clipboard", "Document: Import - Clipboard", typeof(DocumentCommands))
			{ ImageResource = "clipboard-paste-merge-formatting", HelpText = "Paste the contents of the clipboard into the Document with custom parsing." };

			DocumentOpen = new RoutedVALMEMEXCommand("Open Document", "Document: Open", typeof(DocumentCommands))
			{ ImageResource = "folder-open-filled", HelpText = "Open an existing Document." };

			DocumentClose = new RoutedVALMEMEXCommand("Close Document", "Document: Close", typeof(DocumentCommands))
			{ ImageResource = "close", HelpText = "Close the current Document." };

			DocumentSendLeft = new RoutedVALMEMEXCommand("Send Document Left", "Document: Send Left", typeof(DocumentCommands))
			{ ImageResource = "folder-open-filled", HelpText = "Open an existing Document in the left panel." };

			DocumentSendRight = new RoutedVALMEMEXCommand("Send Document Right", "Document: Send Right", typeof(DocumentCommands))
			{ ImageResource = "folder-open-filled", HelpText = "Open an existing Document in the left panel." };

			DocumentSave = new RoutedVALMEMEXCommand("Save Document", "Document: Save", typeof(DocumentCommands))
			{ ImageResource = "save-filled", HelpText = "Save the existing Document." };

			DocumentSaveAs = new RoutedVALMEMEXCommand("Save As", "Document: Save As", typeof(DocumentCommands))
			{ ImageResource = "save-as-filled", HelpText = "Save the existing Document, with a new name or format." };

			DocumentReload = new RoutedVALMEMEXCommand("Reload Document", "Document: Reload", typeof(DocumentCommands))
			{ ImageResource = "document-type-spreadsheet-update", HelpText = "Reload the current Document, resetting all changes." };

			DocumentRefresh = new RoutedVALMEMEXCommand("Refresh Document", "Document: Refresh", typeof(DocumentCommands))
			{ ImageResource = "document-type-spreadsheet-refresh", HelpText = "Reload the current Document, where rows and columns match." };

			DocumentLock = new RoutedVALMEMEXCommand("Lock Document", "Document: Lock", typeof(DocumentCommands))
			{ ImageResource = "padlock-round-filled", HelpText = "Lock the current Document and make it read only." };

			DocumentUnlock = new RoutedVALMEMEXCommand("Unlock Document", "Document: Unlock", typeof(DocumentCommands))
			{ ImageResource = "padlock-round-open-filled", HelpText = "Unlock the current Document and make it editable." };

			DocumentCopyName = new RoutedVALMEMEXCommand("Copy Document Name", "Document: Copy Name", typeof(DocumentCommands))
			{ ImageResource = "clipboard-copy", HelpText = "CopyName the current Document and make it editable." };

			DocumentCopyPath = new RoutedVALMEMEXCommand("Copy Document Path", "Document: Copy Path", typeof(DocumentCommands))
			{ ImageResource = "clipboard-copy", HelpText = "CopyPath the current Document and make it editable." };

			DocumentCopyFilePath = new RoutedVALMEMEXCommand("Copy Document Full Path", "Document: Copy File Path", typeof(DocumentCommands))
			{ ImageResource = "clipboard-copy", HelpText = "CopyFilePath the current Document and make it editable." };
		}
		#endregion Constructors
	}
}
