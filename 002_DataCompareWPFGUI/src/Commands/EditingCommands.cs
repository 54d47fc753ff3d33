using WelmeLio.Core.WPFGUI.Command.Model;
using WelmeLio.Core.WPFGUI.Command.Services;
using WelmeLio.Core.WPFGUI.Helper;

namespace DataCompare.WPFGUI.Commands
{
	/// <summary>
	/// Has a static constructor but no commands yet, so it contributes nothing to binding.
	/// </summary>
	public static class EditingCommands
	{
		#region Constructors

		static EditingCommands()
		{
		}
		#endregion Constructors
	}
}
