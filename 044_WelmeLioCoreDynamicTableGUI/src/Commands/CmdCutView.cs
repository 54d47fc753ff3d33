/*
 * Cuts the grid selection: it fills the clipboard the way the copy command does, with fixed tab
 * delimiters, and then removes the data from the View. The removal happens inside one edit capture
 * on the view's source, so it can be undone as a unit. Rows and whole-grid selections delete rows,
 * and column selections delete columns. Any other range is blanked. Afterwards the selection moves
 * to the top-left of the old area. Undo and Redo hand one capture back and forth, reversing it
 * each time.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using System.Windows.Forms;
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.Grid.Macro;
   using WelmeLio.Core.DynamicTable.CellOperation;
   using WelmeLio.Core.DynamicTable.Extensions;
   using WelmeLio.Core.DynamicTable.DataOperation.Output;
   using WelmeLio.Core.DynamicTable.ReportSource.Capture;
   using WelmeLio.Core.DynamicTable.ReportSource.Views;
   using View = WelmeLio.Core.DynamicTable.ReportSource.Views.View;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Commands;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;
   using WelmeLio.Core.TextTable.Shared;
   using WelmeLio.Core.Architecture.Threading.Background;

   public class CmdCutView : CmdCut {
      #region  Vars 

      /// <summary>
      /// Holds the changes of the last cut; it is non-null only while an undo is available.
      /// </summary>
      EditCapture _ecUndo = null;
      /// <summary>
      /// Holds the reversal produced by Undo; Redo consumes it.
      /// </summary>
      EditCapture _ecRedo = null;
      #endregion
      #region Constructors

      CmdCutView() {
      }
      #endregion
      #region Public Instance Methods 

      public override Boolean Execute(ITarget target, Object[] aobjParams) {
         String sTextOut;
         ICellSelectionContainer rgGui = (ICellSelectionContainer)target.Control;
         View viewUpdate = rgGui.DataSource as View;

         if(viewUpdate != null) {
            String sNonText;
            IDataObject iDataObject = new DataObject();
            CellBlock cbClip = new CellBlock();
            rgGui.Selection.Capture(cbClip);
            cbClip.UpdateShape(rgGui.Selection.Shape);
            String sReference = ClipboardData.SaveCellBlock(cbClip);
            iDataObject.SetData("DynamicTable.CellBlock", sReference);
            if(cbClip.CellCount == 1) sNonText = cbClip.GetFormatedValue(0, 0);
            else {
               ExportProcessorCSV epCSV = null;
               ExportStorageBuffer csStore = new ExportStorageBuffer();
               // Unlike copy, there is no format choice: tabs are always used, and the header and
               // surround settings stay as the processor leaves them.
               epCSV = new ExportProcessorCSV(csStore, DelimeterSet.CreateTAB());
               epCSV.UseDisplayFormat = true;

               ExportPump date = new ExportPump(cbClip, epCSV);
               date.ExecuteTask(Monitor.Empty);
               sNonText = csStore.Result;
               }
            sTextOut = sNonText;
            iDataObject.SetData(DataFormats.UnicodeText, true, sTextOut);
            iDataObject.SetData(DataFormats.CommaSeparatedValue, true, sTextOut);
            try {
               // A clipboard failure returns before BeginCapture, so the view is left unchanged.
               Clipboard.SetDataObject(iDataObject, true, 10, 10);
               }
            catch(Exception) {
               ClipboardData.ShowErrorMessage(Shared.FindForm(rgGui));
               return false;
               }
            // Every view change up to EndCapture is recorded into a single capture.
            viewUpdate.Source.BeginCapture();
            // The top row index is read before the delete so that the row now occupying it can be
            // selected. For example, cutting rows 5 to 7 leaves row 5 selected.
            if(rgGui.Selection.IsRows() || rgGui.Selection.IsAll()) {
               Int32 iTopIndex = rgGui.Selection.Bounds.TopRow;
               viewUpdate.RowsDelete(rgGui.Selection);
               rgGui.SelectRow(iTopIndex);
               }
            else if(rgGui.Selection.IsColumns()) {
               // In the same way, the column that slides into the old left index becomes selected.
               Int32 iLeftIndex = rgGui.Selection.Bounds.LeftColumn;
               viewUpdate.ColumnsDelete(rgGui.Selection);
               rgGui.SelectColumn(iLeftIndex);
               }
            else {
               // The top-left cell is taken from the bounds before RangeBlank runs and is selected
               // afterwards.
               Cell cellIndex = new Cell(rgGui.Selection.Bounds.LeftColumn, rgGui.Selection.Bounds.TopRow);
               viewUpdate.RangeBlank(rgGui.Selection);
               rgGui.SelectCell(cellIndex);
               }
            // The capture is stored even when it recorded nothing; the method returns true
            // regardless.
            _ecUndo = viewUpdate.Source.EndCapture();
            }
         return (true);
         }
      /// <summary>
      /// ReverseChanges returns the capture that redoes the change, and clearing _ecUndo makes a
      /// second Undo do nothing.
      /// </summary>
      public override void Undo() {
         if(_ecUndo != null) {
            _ecRedo = _ecUndo.ReverseChanges();
            _ecUndo = null;
            }
         }

      /// <summary>
      /// This mirrors Undo: reversing the redo capture yields a fresh undo capture.
      /// </summary>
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
         // Unlike copy, a read-only selection also disables the command.
         if (dgGui != null && !dgGui.Selection.IsEmpty() && !dgGui.Selection.IsReadOnly()) return CommandState.Executable;

         return CommandState.None;
         }
      #endregion
      }
}
