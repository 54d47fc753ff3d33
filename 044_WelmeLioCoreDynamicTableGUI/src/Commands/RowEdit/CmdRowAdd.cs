/*
 * Undoable command that inserts rows into a ViewTable, either blank or via InsertCopy starting
 * from the selection's top row, at a position chosen by a Placement parameter. Execute derives the
 * insert index and count from the selection and records the insertion in one capture on the view's
 * source. It then puts the cursor on column 0 of the index the insert call returned. The capture
 * moves between the undo and redo fields on each reversal.
 */
using static WelmeLio.Core.DynamicTable.GUI.Commands.Shared;
using System;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Extension;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.RowEdit
{
    public class CmdRowAdd : ICommandUndo
    {
        private EditCapture _ecUndo;
        private EditCapture _ecRedo;

        public CmdRowAdd()
        {
        }

        public bool Execute(ITarget target, object[] aobjParams)
        {
            ICellSelectionContainer csContainer = (ICellSelectionContainer)target.Control;
            // Parameter 0 is the placement, Append by default; parameter 1 asks for copies instead
            // of blank rows, false by default.
            Placement placement = aobjParams.GetParameterAt(0, Placement.Append);
            bool bCopy = aobjParams.GetParameterAt(1, false);

            int intInsertRow = -1;
            int intInsertCount;

            // table only
            ViewTable viewTable = csContainer.DataSource as ViewTable;
            if (viewTable != null)
            {
                View view = viewTable;
                // As many rows as the selection is tall, but at least one.
                intInsertCount = Math.Max(1, csContainer.Selection.Bounds.Height);

                // When columns but not rows are selected, copying is refused and placement is
                // forced to Append.
                if (csContainer.Selection.IsColumns()
                    && !csContainer.Selection.IsRows())
                {
                    if (bCopy)
                        return false;
                    placement = Placement.Append;
                }

                // Example: rows 4 to 6 selected gives count 3; Insert places them at 4,
                // AfterSelection at 7, and Append at Rows.Count with the count reduced to 1.
                switch (placement)
                {
                    case Placement.Insert:
                        intInsertRow = csContainer.Selection.Bounds.TopRow;
                        break;
                    case Placement.AfterSelection:
                        intInsertRow = csContainer.Selection.Bounds.BottomRow + 1;
                        break;
                    case Placement.Append:
                        intInsertRow = view.Rows.Count;
                        intInsertCount = 1;
                        break;
                }

                // Any index that IsIndexInRange rejects falls back to the end of the table.
                if (!view.Rows.IsIndexInRange(intInsertRow))
                    intInsertRow = view.Rows.Count;

                view.Source.BeginCapture();

                // The insert calls return the index they used; a returned -1 skips the cursor move
                // below.
                if (bCopy)
                    intInsertRow = view.Rows.InsertCopy(csContainer.Selection.Bounds.TopRow, intInsertRow, intInsertCount);
                else
                    intInsertRow = view.Rows.InsertNew(intInsertRow, intInsertCount);

                _ecUndo = view.Source.EndCapture();

                if (intInsertRow != -1)
                    csContainer.SelectCell(new CellOperation.Cell(0, intInsertRow));

                // True only when the insertion recorded changes.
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
            // An empty table always allows adding; otherwise a columns selection blocks it unless
            // everything is selected.
            return cscSrc != null
                && cscSrc.DataSource is ViewTable
                && (cscSrc.DataSource.Rows.Count == 0
                    || !cscSrc.Selection.IsColumns()
                    || cscSrc.Selection.IsAll())
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
