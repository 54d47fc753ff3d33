/*
 * Deletes columns from a ViewTable inside one edit capture, either every selected column or only
 * the last clicked one, and then clears the selection. Undo and Redo reverse that capture.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Extension;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;




namespace WelmeLio.Core.DynamicTable.GUI.Commands.ColumnEdit
{
	public class CmdColumnDelete : ICommandUndo
	{
		EditCapture _ecUndo;
		EditCapture _ecRedo;

		internal CmdColumnDelete()
		{
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			ICellSelectionContainer vw = (ICellSelectionContainer)target.Control;
			var bHilightExceptLast = aobjParams.GetParameterAt(0, true);
			var table = vw.DataSource as ViewTable;

			if (table != null)
			{
				table.Source.BeginCapture();
				// Parameter 0, true by default, deletes the whole selection. When it is false, the
				// selection is still deleted if it contains the last clicked column; otherwise
				// only that single column goes.
				bHilightExceptLast = bHilightExceptLast || vw.Selection.Bounds.ContainsColumn(vw.LastColumnIndexHit);
				if (bHilightExceptLast)
					table.ColumnsDelete(vw.Selection);
				else
					table.ColumnDelete(vw.LastColumnIndexHit);
				vw.SelectAll(false);
				this._ecUndo = table.Source.EndCapture();
				return (_ecUndo.ChangeCount > 0);
			}
			return false;
		}

		public void Undo()
		{
			if (this._ecUndo != null)
			{
				this._ecRedo = this._ecUndo.ReverseChanges();
				this._ecUndo = null;
			}
		}

		public void Redo()
		{
			if (this._ecRedo != null)
			{
				this._ecUndo = this._ecRedo.ReverseChanges();
				this._ecRedo = null;
			}
		}

		public static CommandState GetCommandState(ITarget target)
		{
			var _vwTarget = target.Control as ICellSelectionContainer;
			if (_vwTarget != null)
			{
				if (_vwTarget.DataSource is ViewTable && !_vwTarget.Selection.IsReadOnly())
				{
					// Enabled for a writable selection on a ViewTable when something is selected
					// or a column has been clicked, with -1 marking that no column was clicked.
					if (!_vwTarget.Selection.IsEmpty() || _vwTarget.LastColumnIndexHit != -1)
						return CommandState.Executable;
				}
			}
			return CommandState.Block;
		}
	}
}
