/*
 * Undoable command that removes the selected cell block by shifting a range of cells over it, in
 * the direction given as the first parameter. Execute stretches the selection bounds to the data
 * edge on one side, then shifts that stretched range by the selection's height or width. All of
 * this happens inside one capture on the view's source, and the resulting EditCapture moves
 * between the undo and redo fields on each reversal. GetCommandState blocks empty, whole-row,
 * whole-column and read-only selections.
 */
using static WelmeLio.Core.DynamicTable.GUI.Commands.Shared;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Extension;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using ReportSource = WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.CellEdit
{
    public class CmdCellDelete : ICommandUndo
    {
        EditCapture _ecUndo;
        EditCapture _ecRedo;

        protected CmdCellDelete()
        {
        }

        public bool Execute(ITarget target, object[] aobjParams)
        {
            ICellSelectionContainer csContainer = (ICellSelectionContainer)target.Control;
            // With no parameter the direction defaults to Down.
            Direction direction = aobjParams.GetParameterAt(0, Direction.Down);

            ReportSource.Views.View view = csContainer.DataSource as ReportSource.Views.View;
            if (view != null
            && !csContainer.Selection.IsEmpty())
            {
                // Working rectangle that starts as the selection bounds and is reshaped per
                // direction below.
                CellRect cellRectSelection = new CellRect(csContainer.Selection.Bounds);
                int intOffset = 0;

                // Everything up to EndCapture is recorded as one undo unit.
                view.Source.BeginCapture();

                // First pass fixes the shift distance and stretches the rectangle to the opposite
                // edge of the data. Example: rows 3 to 4 selected in a 10-row view with Up gives
                // offset 2 and a rectangle over rows 3 to 9, which RangeShiftUp then moves up by
                // 2.
                switch (direction)
                {
                    case Direction.Up:
                        intOffset = cellRectSelection.Height;
                        cellRectSelection = cellRectSelection.UpdateBottom(view.Rows.Count - 1);
                        break;
                    case Direction.Down:
                        intOffset = cellRectSelection.Height;
                        // Down keeps the selection's bottom and extends the top to row 0, so the
                        // rows above the selection are in the range shifted down.
                        cellRectSelection = cellRectSelection.UpdateTop(0);
                        break;
                    case Direction.Left:
                        intOffset = cellRectSelection.Width;
                        cellRectSelection = cellRectSelection.UpdateRight(view.Columns.Count - 1);
                        break;
                    case Direction.Right:
                        intOffset = cellRectSelection.Width;
                        cellRectSelection = cellRectSelection.UpdateLeft(0);
                        break;
                }

                // Second pass applies the shift; a direction outside these four cases leaves
                // offset 0 and calls no shift at all.
                switch (direction)
                {
                    case Direction.Down:
                        view.RangeShiftDown(cellRectSelection, false, intOffset);
                        break;
                    case Direction.Up:
                        view.RangeShiftUp(cellRectSelection, false, intOffset);
                        break;
                    case Direction.Right:
                        view.RangeShiftRight(cellRectSelection, false, intOffset);
                        break;
                    case Direction.Left:
                        view.RangeShiftLeft(cellRectSelection, false, intOffset);
                        break;
                }
                _ecUndo = view.Source.EndCapture();
                // True only when the shift recorded changes.
                return _ecUndo.ChangeCount > 0;
            }
            return false;
        }

        public void Undo()
        {
            if (_ecUndo != null)
            {
                _ecRedo = _ecUndo.ReverseChanges();
                _ecUndo = null;
            }
        }

        public void Redo()
        {
            if (_ecRedo != null)
            {
                _ecUndo = _ecRedo.ReverseChanges();
                _ecRedo = null;
            }
        }

        public static CommandState GetCommandState(ITarget target)
        {
            ICellSelectionContainer cscSrc = target.Control as ICellSelectionContainer;
            return cscSrc != null
                && cscSrc.DataSource is ReportSource.Views.View
                && !cscSrc.Selection.IsEmpty()
                && !cscSrc.Selection.IsColumns()
                && !cscSrc.Selection.IsRows()
                && !cscSrc.Selection.IsReadOnly()
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
