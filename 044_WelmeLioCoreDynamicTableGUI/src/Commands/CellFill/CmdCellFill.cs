/*
 * Fills a selected block of a grid in one direction as a single undoable edit: Execute records
 * every cell change between BeginCapture and EndCapture on the View's source. Undo and Redo then
 * replay the captured changes in reverse. A subclass sets the direction once through Fill, and the
 * switch uses it to pick which View range fill runs.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;




namespace WelmeLio.Core.DynamicTable.GUI.Commands.CellFill
{
	public class CmdCellFill : ICommandUndo
	{
		EditCapture _ecUndo;
		EditCapture _ecRedo;
		/// <summary>
		/// Stays Down unless a subclass assigns Fill.
		/// </summary>
		Shared.Direction _dirFill = Shared.Direction.Down;

        protected CmdCellFill()
        {
        }

        protected Shared.Direction Fill
		{
			get { return this._dirFill; }
			set { this._dirFill = value; }
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			var vwTarget = (ICellSelectionContainer)target.Control;
            var view = vwTarget.DataSource as View;
			if (view != null && vwTarget.Selection.IsBlock())
			{
				view.Source.BeginCapture();
				switch (this._dirFill)
				{
				case Shared.Direction.Down:
					view.RangeFillDown(vwTarget.Selection.Bounds);
					break;
				case Shared.Direction.Up:
					view.RangeFillUp(vwTarget.Selection.Bounds);
					break;
				case Shared.Direction.Right:
					view.RangeFillRight(vwTarget.Selection.Bounds);
					break;
				case Shared.Direction.Left:
					view.RangeFillLeft(vwTarget.Selection.Bounds);
					break;
				}
				// The capture becomes the undo record, and Execute reports success only when at
				// least one cell changed, so an unchanged block leaves nothing to undo.
				this._ecUndo = view.Source.EndCapture();
				return (_ecUndo.ChangeCount > 0);
			}
			return false;
		}

		public void Undo()
		{
			if (this._ecUndo != null)
			{
				// Reversing the undo capture yields a capture of that reversal, which becomes the
				// redo record; clearing _ecUndo makes a second Undo do nothing until Redo runs.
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
