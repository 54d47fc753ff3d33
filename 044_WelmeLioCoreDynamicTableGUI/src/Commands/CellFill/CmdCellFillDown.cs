/*
 * Enables the downward fill only when the grid shows a View and its selection is a block that is
 * not read-only and spans more than one row; the constructor fixes the inherited direction to
 * Down.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Views;




namespace WelmeLio.Core.DynamicTable.GUI.Commands.CellFill
{
    public class CmdCellFillDown : CmdCellFill
	{
		CmdCellFillDown()
		{
			this.Fill = Shared.Direction.Down;
		}

		public static CommandState GetCommandState(ITarget target)
		{
			var _vwTarget = target.Control as ICellSelectionContainer;
			if (_vwTarget != null && _vwTarget.DataSource is View && _vwTarget.Selection.IsBlock() && !_vwTarget.Selection.IsReadOnly())
			{
				if (_vwTarget.Selection.Bounds.Height > 1)
					return CommandState.Executable;
			}
			return CommandState.Block;
		}
	}
}
