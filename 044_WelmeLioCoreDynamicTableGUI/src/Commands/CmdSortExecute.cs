/*
 * Applies a one-column sort to the View in the grid, with the column passed as parameter 0. On a
 * ViewTable it first saves the prior sort and row order so Undo and Redo can swap between them.
 * Parameter 1, false by default, chooses between the RowSort += and %= operators.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Forms.CommandStructure.Extension;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure;




namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdSortExecute : ICommandUndo
	{
		ICellSelectionContainer _vwTarget;
		View _viewUpdate;

		IDIndexStatic64<Row> _indexUndo;
		RowSort _rsUndo;
		IDIndexStatic64<Row> _indexRedo;
		RowSort _rsRedo;

		CmdSortExecute()
		{
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			_vwTarget = (ICellSelectionContainer)target.Control;
            _viewUpdate = _vwTarget.DataSource as View;
			if (_viewUpdate != null)
			{
				var scType = aobjParams.GetParameterAt(0, (Column)null);
				var bAppend = aobjParams.GetParameterAt(1, false);
				// A missing column changes nothing, and Execute returns false.
				if (scType != null)
				{
					// Only a ViewTable saves the prior state; on other views the sort still
					// changes, but Execute returns false and leaves nothing to undo.
					if (_viewUpdate is ViewTable)
					{
						this._rsUndo = _viewUpdate.Rows.Sort.Clone();
						this._indexUndo = _viewUpdate.Rows.GetRowOrder();
					}
					if (bAppend)
						_viewUpdate.Rows.Sort += scType;
					else
						_viewUpdate.Rows.Sort %= scType;
				}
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
			// Always enabled; a non-View target or a missing column is handled inside Execute.
			return CommandState.Executable;
		}
	}
}
