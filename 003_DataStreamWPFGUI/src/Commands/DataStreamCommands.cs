/*
 * Defines the main routed commands for documents, jobs, cleaners, rule editing and processing. A
 * static constructor creates each with a title, an icon resource name and help text, and adds WPF
 * key gestures to the rule commands. CommandMacros collects these fields by type to build the
 * app-wide command list. GestureMacros separately assigns default gestures to some of them.
 */
using System.Windows.Input;

using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataStream.WPFGUI.Commands;

public static class DataStreamCommands
{
	// Documents
	public static RoutedVALMEMEXCommand DocumentOpen;
	/// <summary>
	/// Document commands act on open documents; save and close come as single and all variants.
	/// </summary>
	public static RoutedVALMEMEXCommand DocumentSave;
	public static RoutedVALMEMEXCommand DocumentSaveAs;
	public static RoutedVALMEMEXCommand DocumentsSaveAll;
	public static RoutedVALMEMEXCommand DocumentClose;
	public static RoutedVALMEMEXCommand DocumentCloseAll;
	// Jobs
	public static RoutedVALMEMEXCommand JobNew;
	public static RoutedVALMEMEXCommand JobOpen;
	public static RoutedVALMEMEXCommand JobFromFile;
	public static RoutedVALMEMEXCommand JobFromDirectory;
	public static RoutedVALMEMEXCommand JobBatchFile;
	// Cleaners
	public static RoutedVALMEMEXCommand CleanerNew;
	public static RoutedVALMEMEXCommand CleanerOpen;
	// Process
	public static RoutedVALMEMEXCommand PasteTop;
	public static RoutedVALMEMEXCommand PasteBottom;	
	public static RoutedVALMEMEXCommand DuplicateRule;
	public static RoutedVALMEMEXCommand DeleteRule;
	public static RoutedVALMEMEXCommand MoveRuleUp;
	public static RoutedVALMEMEXCommand MoveRuleDown;
	public static RoutedVALMEMEXCommand AutoCleanUp;
	// Other
	public static RoutedVALMEMEXCommand Refresh;
	public static RoutedVALMEMEXCommand StartProcessTasks;
	// --
	static DataStreamCommands()
	{
		// Each command gets a title, an owner type, an icon key and help text.
		DocumentOpen = new RoutedVALMEMEXCommand("Open Document", typeof(DataStreamCommands));
		DocumentOpen.ImageResource = "open-filled";
		DocumentOpen.HelpText = "Open the selected Document.";

		DocumentSave = new RoutedVALMEMEXCommand("Save Document", typeof(DataStreamCommands));
		DocumentSave.ImageResource = "save-filled";
		DocumentSave.HelpText = "Save the currently visible open Document.";

		DocumentSaveAs = new RoutedVALMEMEXCommand("Save As", typeof(DataStreamCommands));
		DocumentSaveAs.ImageResource = "save-as-filled";
		DocumentSaveAs.HelpText = "Save the currently visible open Document with a new name.";

		DocumentsSaveAll = new RoutedVALMEMEXCommand("Save All", typeof(DataStreamCommands));
		DocumentsSaveAll.ImageResource = "save-all-filled";
		DocumentsSaveAll.HelpText = "Save all the currently open Documents.";

		DocumentClose = new RoutedVALMEMEXCommand("Close Document", typeof(DataStreamCommands));
		DocumentClose.ImageResource = "close";
		DocumentClose.HelpText = "Close the current Document.";

		DocumentCloseAll = new RoutedVALMEMEXCommand("Close All Documents", typeof(DataStreamCommands));
		DocumentCloseAll.ImageResource = "close-all";
		DocumentCloseAll.HelpText = "Close all open Documents.";

		// Job commands: new, open, create from a file or a directory, and write a batch file.
		JobNew = new RoutedVALMEMEXCommand("New Job", typeof(DataStreamCommands));
		JobNew.ImageResource = "create-new";
		JobNew.HelpText = "Create a new, empty Job.";

		JobOpen = new RoutedVALMEMEXCommand("Open Job", typeof(DataStreamCommands));
		JobOpen.ImageResource = "open-filled";
		JobOpen.HelpText = "Open an existing Job.";

		JobFromFile = new RoutedVALMEMEXCommand("Create Job From File", typeof(DataStreamCommands));
		JobFromFile.ImageResource = "folder-open-filled-document-text";
		JobFromFile.HelpText = "Create a new Job up from a source file.";

		JobFromDirectory = new RoutedVALMEMEXCommand("Create Job From Directory", typeof(DataStreamCommands));
		JobFromDirectory.ImageResource = "folder-open-filled-g";
		JobFromDirectory.HelpText = "Create a new Job up from a source directory.";

		JobBatchFile = new RoutedVALMEMEXCommand("Create a Job Batch File", typeof(DataStreamCommands));
		JobBatchFile.ImageResource = "application-console-filled";
		JobBatchFile.HelpText = "Create a job automation batch file.";
		// --
		CleanerNew = new RoutedVALMEMEXCommand("New Cleaner", typeof(DataStreamCommands));
		// New and Open share icon keys with the job commands.
		CleanerNew.ImageResource = "create-new";
		CleanerNew.HelpText = "Create a new, empty Cleaner.";

		CleanerOpen = new RoutedVALMEMEXCommand("Open Cleaner", typeof(DataStreamCommands));
		CleanerOpen.ImageResource = "open-filled";
		CleanerOpen.HelpText = "Open an existing Cleaner.";
		// --
		PasteTop = new RoutedVALMEMEXCommand("Paste Top", typeof(DataStreamCommands));
		// The two paste commands differ only in where the clipboard content goes in the list.
		PasteTop.ImageResource = "clipboard-paste-arrow-up";
		PasteTop.HelpText = "Paste the content of the clipboard to the top of the current list.";

		PasteBottom = new RoutedVALMEMEXCommand("Paste Bottom", typeof(DataStreamCommands));
		PasteBottom.ImageResource = "clipboard-paste-arrow-down";
		PasteBottom.HelpText = "Paste the content of the clipboard to the bottom of the current list.";
		// --
		DuplicateRule = new RoutedVALMEMEXCommand("Duplicate Rule", typeof(DataStreamCommands));
		// Gestures added here go straight onto the command's InputGestures;
		// GestureMacros.SetDefault assigns Ctrl+D to this command too.
		DuplicateRule.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
		DuplicateRule.ImageResource = "clipboard-copy";
		DuplicateRule.HelpText = "Duplicate the selected Rule.";

		DeleteRule = new RoutedVALMEMEXCommand("Delete Rule", typeof(DataStreamCommands));
		// Ctrl+Minus here, while the default gesture set in GestureMacros maps Delete to this
		// command.
		DeleteRule.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control));
		DeleteRule.ImageResource = "button-remove";
		DeleteRule.HelpText = "Delete the currently selected Rule.";

		MoveRuleUp = new RoutedVALMEMEXCommand("Move Rule Up", typeof(DataStreamCommands));
		// Alt+Up and Alt+Down move the selected rule one place.
		MoveRuleUp.InputGestures.Add(new KeyGesture(Key.Up, ModifierKeys.Alt));
		MoveRuleUp.ImageResource = "angle-up";
		MoveRuleUp.HelpText = "Move the currently selected Rule up.";

		MoveRuleDown = new RoutedVALMEMEXCommand("Move Rule Down", typeof(DataStreamCommands));
		MoveRuleDown.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Alt));
		MoveRuleDown.ImageResource = "angle-down";
		MoveRuleDown.HelpText = "Move the currently selected Rule down.";

		AutoCleanUp = new RoutedVALMEMEXCommand("Auto Cleanup", typeof(DataStreamCommands));
		// Help text says rules that would not run are removed.
		AutoCleanUp.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Alt));
		AutoCleanUp.ImageResource = "tool-eraser-auto";
		AutoCleanUp.HelpText = "Remove any rules that will not be currently be executed.";
		// --
		Refresh = new RoutedVALMEMEXCommand("Refresh", typeof(NavigationExCommands));
		// Refresh and StartProcessTasks carry NavigationExCommands as their owner type, not this
		// class.
		Refresh.ImageResource = "symbol-refresh";
		Refresh.HelpText = "Refresh the selected item.";

		// Runs processing using the sources, targets and cleaner.
		StartProcessTasks = new RoutedVALMEMEXCommand("Start Processing Tasks", typeof(NavigationExCommands));
		StartProcessTasks.ImageResource = "black-list-filled-gear-filled";
		StartProcessTasks.HelpText = "Process documents, using the sources, targets and Cleaner.";
	}
}
