/*
 * Reapplies the View's LastSort to its rows, saving the prior sort and row order first when the
 * view is a ViewTable, so Undo and Redo can restore either state. The command is enabled only
 * while LastSort is not Empty.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure;




namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdSortExecuteLast : ICommandUndo
	{
		ICellSelectionContainer _vwTarget;
		View _viewUpdate;
		
		IDIndexStatic64<Row> _indexUndo;
		RowSort _rsUndo;
		IDIndexStatic64<Row> _indexRedo;
		RowSort _rsRedo;

		CmdSortExecuteLast()
		{
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			_vwTarget = (ICellSelectionContainer)target.Control;
			_viewUpdate = _vwTarget.DataSource as View;
			if (_viewUpdate != null)
			{
				// Other views are re-sorted without an undo record, and Execute returns false for
				// them.
				if (_viewUpdate is ViewTable)
				{
					this._rsUndo = _viewUpdate.Rows.Sort.Clone();
					this._indexUndo = _viewUpdate.Rows.GetRowOrder();
				}
				// The sort is cleared before LastSort is assigned, and LastSort is read only after
				// that clear, so these two lines must keep their order.
				_viewUpdate.Rows.Sort = RowSort.Empty;
				_viewUpdate.Rows.Sort = _viewUpdate.Rows.LastSort;
			}
			return _indexUndo != null;
		}

		public void Undo()
		{
			if (this._indexUndo != null)
			{
				// The state being left is saved as the redo pair before the saved order and sort
				// are restored.
				this._rsRedo = _viewUpdate.Rows.Sort.Clone();
				this._indexRedo = _viewUpdate.Rows.GetRowOrder();
				_viewUpdate.Rows.ApplyRowOrder(this._indexUndo, _rsUndo);
				this._indexUndo = null;
			}
		}

		public void Redo()
		{
			if (this._indexRedo != null)
			{
				this._rsUndo = _viewUpdate.Rows.Sort.Clone();
				this._indexUndo = _viewUpdate.Rows.GetRowOrder();
				_viewUpdate.Rows.ApplyRowOrder(this._indexRedo, _rsRedo);
				this._indexRedo = null;
			}
		}
		
		public static CommandState GetCommandState(ITarget target)
		{
			var _vwTarget = (ICellSelectionContainer)target.Control;
			var view = _vwTarget.DataSource as View;
			// Blocked when the grid does not show a View or no earlier sort has been recorded.
			if (view != null && view.Rows.LastSort != RowSort.Empty)
				return CommandState.Executable;
			return CommandState.Block;
		}
	}
}
