/*
 * Undoable command that deletes rows from a View: either the single row index passed as the first
 * parameter, or all rows covered by the current selection. The deletion runs inside one capture on
 * the view's source. The resulting EditCapture moves between the undo and redo fields each time it
 * is reversed. GetCommandState asks only for a View and a non-empty selection.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Extension;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.RowEdit
{
    public class CmdRowDelete : ICommandUndo
    {
        private EditCapture _ecUndo;
        private EditCapture _ecRedo;

        public CmdRowDelete()
        {
        }

        public bool Execute(ITarget target, object[] aobjParams)
        {
            ICellSelectionContainer csContainer = (ICellSelectionContainer)target.Control;
            // -1, also the default when no parameter is given, means delete the selected rows
            // instead of one index.
            int rowIndex = aobjParams.GetParameterAt(0, -1);

            View view = csContainer.DataSource as View;
            if (view != null)
            {
                view.Source.BeginCapture();

                if (rowIndex != -1)
                {
                    view.RowDelete(rowIndex);
                }
                else
                {
                    // Top row is read before the deletion so the same row index can be selected
                    // afterwards.
                    int intRowCurrent = csContainer.Selection.Bounds.TopRow;
                    view.RowsDelete(csContainer.Selection);
                    csContainer.SelectRow(intRowCurrent);
                }
                _ecUndo = view.Source.EndCapture();
                // True only when the capture holds changes.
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
                && cscSrc.DataSource is View
                && !cscSrc.Selection.IsEmpty()
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
