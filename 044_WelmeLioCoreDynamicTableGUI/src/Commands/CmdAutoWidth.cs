// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdAutoWidth : ICommand
	{
		private CmdAutoWidth() { }

		#region ICommand Members
		/// <summary>
		/// Hands the work to IGridDisplay.AutoWidthColumns and always returns true; the cast throws
		/// for a control that is not an IGridDisplay.
		/// </summary>
		public bool Execute(ITarget target, object[] aobjParams)
		{
			((IGridDisplay)target.Control).AutoWidthColumns();
			return true;
		}
		#endregion

		/// <summary>
		/// Executable exactly when the control is an IGridDisplay; never Checked, because this is a
		/// one-shot action and not a toggle.
		/// </summary>
		public static CommandState GetCommandState(ITarget target)
		{
			if(target.Control is IGridDisplay)
			{
				return CommandState.Executable;
			}
			return CommandState.None;
		}
	}
}
