/*
 * Moves the cells of a selected block one step in a direction as a single undoable edit, recording
 * every change between BeginCapture and EndCapture on the View's source. Subclasses fix the
 * direction through Shift. Rotate, true by default, is passed to each range shift. Undo and Redo
 * alternate by reversing the captured changes.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;




namespace WelmeLio.Core.DynamicTable.GUI.Commands.CellShift
{
	public abstract class CmdCellShift : ICommandUndo
	{
		EditCapture _ecUndo;
		EditCapture _ecRedo;
		Shared.Direction _dirShift = Shared.Direction.Down;
		bool _bRotate = true;

        protected CmdCellShift()
        {
        }

        protected internal bool Rotate
		{
			get { return this._bRotate; }
			set { this._bRotate = value; }
		}

		protected Shared.Direction Shift
		{
			get { return _dirShift; }
			set { _dirShift = value; }
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			var vwTarget = (ICellSelectionContainer)target.Control;
            var view = vwTarget.DataSource as View;

			if (view != null && vwTarget.Selection.IsBlock())
			{
				view.Source.BeginCapture();
				switch (_dirShift)
				{
				case Shared.Direction.Down:
					// Each shift moves by exactly 1 and is called on the grid's DataSource, the
					// same object as view, so its edits land inside the capture started above.
					vwTarget.DataSource.RangeShiftDown(vwTarget.Selection.Bounds, _bRotate, 1);
					break;
				case Shared.Direction.Up:
					vwTarget.DataSource.RangeShiftUp(vwTarget.Selection.Bounds, _bRotate, 1);
					break;
				case Shared.Direction.Right:
					vwTarget.DataSource.RangeShiftRight(vwTarget.Selection.Bounds, _bRotate, 1);
					break;
				case Shared.Direction.Left:
					vwTarget.DataSource.RangeShiftLeft(vwTarget.Selection.Bounds, _bRotate, 1);
					break;
				}
				// Execute returns true only when the shift changed at least one cell.
				_ecUndo = view.Source.EndCapture();
				return (_ecUndo.ChangeCount > 0);
			}
			return false;
		}

		public void Undo()
		{
			if (this._ecUndo != null)
			{
				// The reversal's own capture becomes the redo record, so Undo and Redo alternate
				// and a repeated Undo does nothing.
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
	}
}
