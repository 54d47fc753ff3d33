/*
 * Undoable command that blanks the current cell selection of a grid whose data source is a View.
 * Execute records every change made by RangeBlank between BeginCapture and EndCapture on the
 * view's source. The resulting EditCapture drives Undo and Redo: each reversal returns the capture
 * needed to go back the other way, so the two fields trade the capture back and forth.
 * GetCommandState enables the command only for a non-empty, non-read-only selection over a View.
 */
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using ReportSource = WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.CellEdit
{
    public class CmdCellClearContents : ICommandUndo
    {
        EditCapture _ecUndo;
        EditCapture _ecRedo;

        protected CmdCellClearContents()
        {
        }

        public bool Execute(ITarget target, object[] aobjParams)
        {
            // Direct cast, so Execute relies on GetCommandState having accepted the target; a
            // control of another type throws here.
            ICellSelectionContainer csContainer = (ICellSelectionContainer)target.Control;
            ReportSource.Views.View view = csContainer.DataSource as ReportSource.Views.View;
            if (view != null)
            {
                if (!csContainer.Selection.IsEmpty())
                {
                    view.Source.BeginCapture();
                    view.RangeBlank(csContainer.Selection);
                    _ecUndo = view.Source.EndCapture();
                }
                // True only when the capture recorded at least one change, so blanking cells that
                // were already blank counts as not executed.
                return _ecUndo != null && _ecUndo.ChangeCount > 0;
            }
            return false;
        }

        public void Undo()
        {
            if (_ecUndo != null)
            {
                // ReverseChanges undoes the recorded edits and returns a capture of that reversal,
                // kept for Redo; nulling _ecUndo stops a second Undo from replaying it.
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
                && !cscSrc.Selection.IsReadOnly()
                ? CommandState.Executable
                : CommandState.Block;
        }
    }
}
