using DataApp.Shared.Engine.Constant;
using DataApp.Shared.WPFGUI.Helper;

using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.WPFGUI.Command.GestureStorage;
using System.Windows.Input;
using static WelmeLio.Core.WPFGUI.Command.GestureStorage.GestureItemSet;

namespace DataStream.WPFGUI.Commands.Macro;

public static class GestureMacros
{
	/// <summary>
	/// Applies saved keyboard gestures to all commands. If the file cannot be read, or applies
	/// none, it falls back to the defaults and writes them back.
	/// </summary>
	public static void LoadGestures(this IAppEnvironmentService appEnvironment)
	{
		// Stays null when reading fails, since the exception is swallowed.
		GestureItemSet gestureItemSet = null;
		string filePathGestures = FilePath.Gestures_GetPath(appEnvironment);
		// --
		try {
			gestureItemSet = GestureItemSet.FromFile(filePathGestures);
		}
		catch {
		}
		// --
		if(ToCommands(gestureItemSet, CommandMacros.CommandList) == 0) {
			// The defaults are applied before saving, so a failed save still leaves working
			// gestures.
			gestureItemSet = CreateDefault();
			ToCommands(gestureItemSet, CommandMacros.CommandList);
			// --
			// Save the defaults.
			// --
 			try {
				// Written so the next start loads them; write errors are ignored.
				ToFile(
					gestureItemSet,
					filePathGestures,
					false);
			}
			catch {
			}
		}
	}

	public static GestureItemSet CreateDefault()
	{
		// The set is built with the shared validity check, then filled with the defaults.
		return new GestureItemSet(LocalCommandHelper.IsValid)
			.SetDefault();
	}

	/// <summary>
	/// Clears the set and fills it with 11 default gestures; returns the same set for chaining.
	/// </summary>
	public static GestureItemSet SetDefault(this GestureItemSet gestureItemSet)
	{
		gestureItemSet.Clear();
		// Main window --
		gestureItemSet.SetGesture(ApplicationCommands.Cut, Key.X, ModifierKeys.Control);
		gestureItemSet.SetGesture(ApplicationCommands.Copy, Key.C, ModifierKeys.Control);
		gestureItemSet.SetGesture(ApplicationCommands.Paste, Key.V, ModifierKeys.Control);
		gestureItemSet.SetGesture(ApplicationCommands.Undo, Key.Z, ModifierKeys.Control);
		gestureItemSet.SetGesture(ApplicationCommands.Redo, Key.Y, ModifierKeys.Control);
		gestureItemSet.SetGesture(CoreCommands.Exit, Key.F4, ModifierKeys.Alt);
		// Navigation --
		gestureItemSet.SetGesture(NavigationExCommands.ShowSidePanel, Key.D0, ModifierKeys.Control);
		gestureItemSet.SetGesture(NavigationExCommands.ShowDataDesigner, Key.R, ModifierKeys.Control);
		// Jobs --
		gestureItemSet.SetGesture(DataStreamCommands.DeleteRule, Key.Delete);
		gestureItemSet.SetGesture(DataStreamCommands.DuplicateRule, Key.D, ModifierKeys.Control);
		gestureItemSet.SetGesture(DataStreamCommands.JobNew, Key.J, ModifierKeys.Control);
		// --
		return gestureItemSet;
	}
}
