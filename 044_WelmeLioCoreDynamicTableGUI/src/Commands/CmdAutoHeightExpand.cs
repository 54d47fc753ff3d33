// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	/// <summary>
	/// Flips the grid's automatic row height: Expand becomes None, and any other mode, SingleLine
	/// included, becomes Expand, so switching from SingleLine replaces that mode.
	/// </summary>
	public class CmdAutoHeightExpand : ICommand
	{
		private CmdAutoHeightExpand() { }

        #region ICommand Members
        public bool Execute(ITarget target, object[] aobjParams)
		{
			// A control that is not an IGridDisplay throws InvalidCastException here;
			// GetCommandState marks the command executable only for IGridDisplay controls.
			IGridDisplay igdTarget = (IGridDisplay)target.Control;
            igdTarget.AutoHeightMode = igdTarget.AutoHeightMode == EditorGridView.AutoHeight.Expand ? EditorGridView.AutoHeight.None : EditorGridView.AutoHeight.Expand;
			return true;
		}
		#endregion

		public static CommandState GetCommandState(ITarget target)
		{
			IGridDisplay igdTarget = target.Control as IGridDisplay;
			CommandState cs = CommandState.None;
			if(igdTarget != null)
			{
				cs = cs | CommandState.Executable;
				// Checked is added only while Expand is the active mode, so the command reads as
				// switched on exactly when Execute would turn it off.
				cs = cs | (igdTarget.AutoHeightMode == EditorGridView.AutoHeight.Expand ? CommandState.Checked : CommandState.None);
            }
            return cs;
		}
	}
}
