/*
 * Builds a single sorted, read-only list of every app command and a lookup by name. The static
 * constructor gathers the commands from three places: the shared app commands, DataStreamCommands
 * and NavigationExCommands. It sorts them and builds the dictionary once, before first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using DataApp.Shared.WPFGUI.Helper;

using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.WPFGUI.Command.Helper;

namespace DataStream.WPFGUI.Commands.Macro;

/// <summary>
/// Both collections are fixed once built; callers cannot add commands at run time.
/// </summary>
public static class CommandMacros
{
	/// <summary>
	/// Sorted by name, ignoring case, under the current culture.
	/// </summary>
	private static readonly ReadOnlyCollection<RoutedCommand>
		s_listCommands;

	/// <summary>
	/// Keyed by exact command name.
	/// </summary>
	private static readonly ReadOnlyDictionary<string, RoutedCommand>
		s_lookupCommands;

	// --
	static CommandMacros()
	{
		s_listCommands = ListCommands();
		// ToDictionary throws on a duplicate or null name, so every collected command needs a
		// unique name or the type fails to initialise.
		s_lookupCommands = new ReadOnlyDictionary<string, RoutedCommand>(s_listCommands.ToDictionary(item => item.Name));
	}

	public static ReadOnlyCollection<RoutedCommand> CommandList
	{
		get { return s_listCommands; }
	}
	public static ReadOnlyDictionary<string, RoutedCommand> CommandLookup
	{
		get { return s_lookupCommands; }
	}
	// --
	public static RoutedCommand FindCommand(string name)
	{
		// Lookup is case-sensitive, unlike the sort; a null name throws instead of returning null.
		if(s_lookupCommands.TryGetValue(name, out RoutedCommand item))
			return item;

		return null;
	}
	// --
	private static ReadOnlyCollection<RoutedCommand> ListCommands()
	{
		// Added in this order, then reordered by the sort.
		var list = new List<RoutedCommand>();
		
		list.AddRange(LocalCommandHelper.ListAppCommands());
		list.AddRange(CommandHelper.GetCommands(typeof(DataStreamCommands)));
		list.AddRange(CommandHelper.GetCommands(typeof(NavigationExCommands)));
		// --
		list.Sort(
			(left, right) =>
				string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase));
		// --
		return list.AsReadOnly();
	}
}
