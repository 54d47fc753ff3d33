/*
 * Turns an edit made directly in the grid into an undoable command. The public constructor starts
 * an edit capture on the grid's View, so it must run before the edit, and Execute must run after
 * it to end the capture. When changes were recorded, Execute clears the row sort. Undo and Redo
 * then alternate the capture by reversing it.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.ReportSource.Capture;
   using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
   using WelmeLio.Core.DynamicTable.ReportSource.Views;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;
   using System;
   using WelmeLio.Core.Text.Gui.TabularParser.FormatList;

   public class CmdEditCapture : ICommandUndo {
      #region  Vars 

      readonly ICellSelectionContainer _vwTarget;
      readonly View _viewUpdate;
      EditCapture _ecUndo = null;
      EditCapture _ecRedo = null;
      #endregion
      #region Constructors

      CmdEditCapture() {
      }

      /// <summary>
      /// If the source is not a View, no capture starts and _viewUpdate stays null.
      /// </summary>
      public CmdEditCapture(ICellSelectionContainer vwTarget) {
         _vwTarget = vwTarget;
         _viewUpdate = _vwTarget.DataSource as View;
         if(_viewUpdate != null) {
            _viewUpdate.Source.BeginCapture();
            _ecUndo = null;
            _ecUndo = null;
            }
         }
      #endregion
      #region ICommand Implementation 

      public Boolean Execute(ITarget target, Object[] aobjParams) {
         _ecUndo = _viewUpdate.Source.EndCapture();
         // The sort is reset to RowSort.Empty only when something changed, with HoldSort set to
         // true around the assignment and back to false after it.
         if(_ecUndo.ChangeCount > 0) {
            _viewUpdate.Rows.HoldSort = true;
            _viewUpdate.Rows.Sort = RowSort.Empty;
            _viewUpdate.Rows.HoldSort = false;
            }
         // The return value tells whether the edit changed anything.
         return _ecUndo.ChangeCount > 0;
         }

      public void Undo() {
         if(_ecUndo != null) {
            _ecRedo = _ecUndo.ReverseChanges();
            _ecUndo = null;
            }
         }

      public void Redo() {
         if(_ecRedo != null) {
            _ecUndo = _ecRedo.ReverseChanges();
            _ecRedo = null;
            }
         }
      #endregion
      #region Public static Methods 

      public static CommandState GetCommandState(ITarget target) {
         ICellSelectionContainer dgGui = target.Control as ICellSelectionContainer;
         // The command is enabled for any View-backed grid, whatever the selection.
         if (dgGui != null && dgGui.DataSource is View) return CommandState.Executable;
         return CommandState.None;
         }
      #endregion
      }
}
