using System;

namespace WelmeLio.Core.Forms.CommandStructure
{
	/// <summary>
	/// Command state used by the CommandBroker Entity
	/// </summary>
	[Flags]
	public enum CommandState
	{
		///<summary>Ignore the propety and let what ever does the binding decide</summary>
		None			= 0,
		///<summary>Allow the command execution to take place. Will override the existing State</summary>
		Executable		= 1,
		///<summary>Check the command action, UI events (menus)</summary>
		Checked			= 2,
		///<summary>Block the command execution state</summary>
		Block			= 4
	}
}
