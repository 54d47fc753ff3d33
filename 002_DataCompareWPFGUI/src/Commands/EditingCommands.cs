/*
 * Holds no commands; its static constructor is empty and assigns nothing.
 */
using WelmeLio.Core.WPFGUI.Command.Model;

namespace DataCompare.WPFGUI.Commands
{
	public static class EditingCommands
	{
		#region Constructors

		static EditingCommands()
		{
		}
		#endregion Constructors
	}
}
