/*
 * Undoable command that shifts the selected cell block and the cells beyond it in the direction
 * given as the first parameter. For vertical directions it first adds as many blank rows as the
 * selection is tall, at the end for Down and at the top for Up; horizontal directions add no
 * columns. Row insertion and shift share one capture on the view's source, and the resulting
 * EditCapture moves between the undo and redo fields on each reversal. GetCommandState blocks
 * empty, whole-row and whole-column selections.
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
    public class CmdCellInsert : ICommandUndo
    {
        EditCapture _ecUndo;
        EditCapture _ecRedo;

        protected CmdCellInsert()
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

                CellRect cellRectSelection = new CellRect(csContainer.Selection.Bounds);
                int intOffset = 0;

                // Capture starts before the row insertion so Undo also removes the added rows.
                view.Source.BeginCapture();

                switch (direction)
                {
                    case Direction.Down:
                        intOffset = cellRectSelection.Height;
                        // Appends height-many blank rows so the range shifted down has rows to
                        // move into.
                        view.Rows.InsertNew(view.Rows.Count, intOffset);
                        // Rows.Count already includes the new rows here. Example: rows 2 to 3
                        // selected in a 6-row view gives offset 2, 8 rows after the insert, and a
                        // rectangle over rows 2 to 7.
                        cellRectSelection = cellRectSelection.UpdateBottom(csContainer.DataSource.Rows.Count - 1);
                        break;
                    case Direction.Up:
                        intOffset = cellRectSelection.Height;
                        // Inserting at row 0 pushes existing content down, so the rectangle is
                        // moved by the offset to stay on the same cells and the grid selection is
                        // set to match.
                        view.Rows.InsertNew(0, intOffset);
                        cellRectSelection = cellRectSelection.MoveVirtical(intOffset);
                        csContainer.SelectCells(cellRectSelection);
                        // Then stretched up to row 0, so the shifted range covers the new top rows
                        // as well as the block and everything above it.
                        cellRectSelection = cellRectSelection.UpdateTop(0);
                        break;
                    case Direction.Right:
                        intOffset = cellRectSelection.Width;
                        // Horizontal cases add no columns; the rectangle only stretches to the
                        // last column, or to column 0 for Left.
                        cellRectSelection = cellRectSelection.UpdateRight(csContainer.DataSource.Columns.Count - 1);
                        break;
                    case Direction.Left:
                        intOffset = cellRectSelection.Width;
                        cellRectSelection = cellRectSelection.UpdateLeft(0);
                        break;
                }

                // Shifts go through the DataSource interface rather than the view variable; both
                // refer to the same object.
                switch (direction)
                {
                    case Direction.Down:
                        csContainer.DataSource.RangeShiftDown(cellRectSelection, false, intOffset);
                        break;
                    case Direction.Up:
                        csContainer.DataSource.RangeShiftUp(cellRectSelection, false, intOffset);
                        break;
                    case Direction.Right:
                        csContainer.DataSource.RangeShiftRight(cellRectSelection, false, intOffset);
                        break;
                    case Direction.Left:
                        csContainer.DataSource.RangeShiftLeft(cellRectSelection, false, intOffset);
                        break;
                }
                _ecUndo = view.Source.EndCapture();
                // True only when the insert and shift recorded changes.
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
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
