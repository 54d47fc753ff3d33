/*
 * Deletes the grid selection from a View with undo support. Column selections are refused unless
 * the source is a ViewTable, and GetCommandState applies the same rule to the button. The deletion
 * is recorded between BeginCapture and EndCapture, and success is reported only when the capture
 * holds changes. Undo and Redo alternate the capture between two fields by reversing it.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.Extensions;
   using WelmeLio.Core.DynamicTable.ReportSource.Capture;
   using WelmeLio.Core.DynamicTable.ReportSource.Views;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Commands;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;

   public class CmdDeleteView : CmdDelete {
      #region  Vars 

      EditCapture _ecUndo = null;
      EditCapture _ecRedo = null;
      #endregion
      #region Constructors

      internal CmdDeleteView() {
      }
      #endregion
      #region Public Instance Methods 

      public override Boolean Execute(ITarget target, Object[] aobjParams) {
         ICellSelectionContainer dgGui = (ICellSelectionContainer)target.Control;
         View viewUpdate = dgGui.DataSource as View;
         if(viewUpdate != null) {
            // This check returns before BeginCapture, so no capture is opened for a refused column
            // delete.
            if(!(dgGui.DataSource is ViewTable) && dgGui.Selection.IsColumns()) return false;
            viewUpdate.Source.BeginCapture();
            if(dgGui.Selection.IsRows() || dgGui.Selection.IsAll()) {
               Int32 iTopIndex = dgGui.Selection.Bounds.TopRow;
               viewUpdate.RowsDelete(dgGui.Selection);
               // The row now sitting at the old top index is selected.
               dgGui.SelectRow(iTopIndex);
               }
            else if(dgGui.Selection.IsColumns()) {
               viewUpdate.ColumnsDelete(dgGui.Selection);
               // After a column delete, the selection is reset with SelectAll(false) rather than
               // by selecting a column index.
               dgGui.SelectAll(false);
               }
            else viewUpdate.RangeBlank(dgGui.Selection);
            _ecUndo = viewUpdate.Source.EndCapture();
            // When the capture recorded no change, the result is false, but _ecUndo still holds
            // that capture.
            return _ecUndo.ChangeCount > 0;
            }
         return (false);
         }

      public override void Undo() {
         if(_ecUndo != null) {
            _ecRedo = _ecUndo.ReverseChanges();
            _ecUndo = null;
            }
         }

      public override void Redo() {
         if(_ecRedo != null) {
            _ecUndo = _ecRedo.ReverseChanges();
            _ecRedo = null;
            }
         }
      #endregion
      #region Public Static Methods 

      public static CommandState GetCommandState(ITarget target) {
         ICellSelectionContainer dgGui = target.Control as ICellSelectionContainer;
         if (dgGui != null) {
            // Column selections pass only on a ViewTable; in every case the selection must be
            // non-empty and writable.
            if(dgGui.DataSource is ViewTable || !dgGui.Selection.IsColumns()) {
               if(dgGui.Selection.IsEmpty() == false && !dgGui.Selection.IsReadOnly()) return CommandState.Executable;
               }
            }
         return CommandState.None;
         }
      #endregion
      }
}
