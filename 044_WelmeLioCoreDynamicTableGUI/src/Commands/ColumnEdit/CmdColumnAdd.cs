/*
 * Inserts one new column into a ViewTable at a position taken from the selection or the last
 * clicked column, then selects and scrolls to it. All of this runs inside one edit capture, so
 * Undo and Redo reverse it as a unit.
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
	public class CmdColumnAdd : ICommandUndo
	{
		EditCapture _ecUndo;
		EditCapture _ecRedo;

		protected CmdColumnAdd()
		{
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			var vw = (ICellSelectionContainer)target.Control;
			// Parameter 0, Insert by default, places the column before or after the selection.
			// Parameter 1, true by default, takes the position from the selection bounds rather
			// than from the last clicked column.
			var placement = aobjParams.GetParameterAt(0, Shared.Placement.Insert);
			var bCustomBounds = aobjParams.GetParameterAt(1, true);
			var iColumnStart = -1;
			Column column;

			var table = vw.DataSource as ViewTable;
			if (table != null)
			{
				switch (placement)
				{
				case Shared.Placement.Insert:
					if (bCustomBounds)
						iColumnStart = vw.Selection.Bounds.LeftColumn;
					else
						iColumnStart = vw.LastColumnIndexHit;
					break;
				case Shared.Placement.AfterSelection:
					if (bCustomBounds)
						iColumnStart = vw.Selection.Bounds.RightColumn + 1;
					else
						iColumnStart = vw.LastColumnIndexHit + 1;
					break;
				}
				// Any out-of-range start appends at the end, including the -1 left by another
				// placement value. For example, with columns 2 to 4 selected, Insert gives 2 and
				// AfterSelection gives 5; in a 5-column table, 5 is out of range and becomes
				// Count, so the column is appended.
				if (!table.Columns.IsIndexInRange(iColumnStart))
					iColumnStart = table.Columns.Count;
				table.Source.BeginCapture();
				column = table.ColumnAdd(iColumnStart);
				// Selecting and scrolling happen before EndCapture, so they fall inside the
				// recorded edit.
				vw.SelectColumn(column);
				vw.GotoColumn(column);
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
			if (_vwTarget != null && _vwTarget.DataSource is ViewTable)
				return CommandState.Executable;
			return CommandState.Block;
		}
	}
}
