/*
 * Pastes into a View-backed grid with undo support. It first looks for a cell block saved through
 * ClipboardData and otherwise parses the clipboard string using the DefaultFormat delimiters or
 * tabs. The Placement parameter chooses between Overwrite, Append and inserting at the selection.
 * Each successful paste is recorded as one edit capture, which Undo and Redo alternate by
 * reversing it.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using System.Windows.Forms;
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.Grid.Macro;
   using WelmeLio.Core.DynamicTable.CellOperation;
   using WelmeLio.Core.DynamicTable.Extensions;
   using WelmeLio.Core.DynamicTable.ReportSource.Capture;
   using WelmeLio.Core.DynamicTable.ReportSource.Views;
   using View = WelmeLio.Core.DynamicTable.ReportSource.Views.View;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Commands;
   using WelmeLio.Core.Forms.CommandStructure.Extension;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;
   using WelmeLio.Core.Text.Gui.TabularParser.FormatList;
   using WelmeLio.Core.TextTable.Shared;
   using WelmeLio.Core.Text.Parsing.Constant;

   public class CmdPasteView : CmdPaste {
      #region  Vars 

      /// <summary>
      /// These delimiters are used only for pasted text; null means tabs.
      /// </summary>
      SeparatorFormat _formatDefault;
      EditCapture _ecUndo = null;
      EditCapture _ecRedo = null;
      #endregion
      #region Constructors

      CmdPasteView() {
      }
      #endregion
      #region  Properties 

      public SeparatorFormat DefaultFormat {
         get { return _formatDefault; }
         set { _formatDefault = value; }
      }
      #endregion
      #region Public Instance Methods 

      public override Boolean Execute(ITarget target, Object[] aobjParams) {
         ICellSelectionContainer rgGui = (ICellSelectionContainer)target.Control;
         // Placement comes from the first call parameter and defaults to Overwrite.
         Shared.Placement plcDirection = aobjParams.GetParameterAt(0, Shared.Placement.Overwrite);
         View vwUpdate = rgGui.DataSource as View;
         if(vwUpdate != null) {
            IDataObject iData;
            try {
               // The clipboard is read first, so a failure shows the error and aborts before any
               // change.
               iData = Clipboard.GetDataObject();
               }
            catch {
               ClipboardData.ShowErrorMessage(Shared.FindForm(rgGui));
               return false;
               }
            // A saved cell block takes precedence over any clipboard text.
            String sCellBlockPath = ClipboardData.GetCellBlockPath();
            if (!String.IsNullOrEmpty(sCellBlockPath)) {
               CellBlock cbOri = ClipboardData.LoadCellBlock(sCellBlockPath, false);
               // An unreadable block aborts before a capture is opened.
               if (cbOri == null) return false;
               vwUpdate.Source.BeginCapture();
               // In Overwrite mode, a single value fills the whole selection. For example, a
               // copied 0 pasted over a 3×4 range sets all twelve cells.
               if(plcDirection == Shared.Placement.Overwrite && cbOri.IsSingle()) vwUpdate.RangeSetValue(rgGui.Selection, cbOri[0, 0], false);
               else if(plcDirection == Shared.Placement.Overwrite && cbOri.IsBlock() && cbOri.Rows.Count == 1 && cbOri.Columns.Count == rgGui.Selection.Bounds.Width) {
                  // A one-row block exactly as wide as the selection is written through
                  // RangeSetValues into the selection bounds, for example a 1×3 block onto a
                  // selection three columns wide.
                  vwUpdate.RangeSetValues(rgGui.Selection.Bounds, cbOri.GetRowData(0), false);
                  }
               else {
                  // Whole-row blocks are inserted as rows. With Append they go after the last row.
                  // With any other placement they go at the selection top, and selected rows are
                  // deleted first so that they are replaced.
                  if(cbOri.IsRows()) {
                     // This first value is overwritten in both branches below.
                     Int32 iStart = rgGui.Selection.Bounds.TopRow;
                     if(plcDirection == Shared.Placement.Append) iStart = vwUpdate.Rows.Count;
                     else {
                        iStart = rgGui.Selection.Bounds.TopRow;
                        if(rgGui.Selection.IsRows()) vwUpdate.RowsDelete(rgGui.Selection);
                        }
                     vwUpdate.RowsInsert(iStart, cbOri);
                     // The new rows are selected and scrolled to; for example, 3 rows inserted at
                     // index 5 select rows 5 to 7.
                     rgGui.SelectRows(iStart, cbOri.Rows.Count);
                     rgGui.GotoRow(iStart);
                     }
                  else if(cbOri.IsColumns()) {
                     // Column blocks mirror the row case, using the left column and the column
                     // count.
                     Int32 iStart;
                     if(plcDirection == Shared.Placement.Append) iStart = vwUpdate.Columns.Count;
                     else {
                        iStart = rgGui.Selection.Bounds.LeftColumn;
                        if(rgGui.Selection.IsColumns()) vwUpdate.ColumnsDelete(rgGui.Selection);
                        }
                     vwUpdate.ColumnsInsert(iStart, cbOri);
                     rgGui.SelectColumns(iStart, cbOri.Columns.Count);
                     rgGui.GotoColumn(iStart);
                     }
                  else {
                     Cell cellInsert;
                     // Other blocks are placed at the selection's left column, either at its top
                     // row or, for Append, just below the last row.
                     if(plcDirection == Shared.Placement.Append) cellInsert = new Cell(rgGui.Selection.Bounds.LeftColumn, vwUpdate.Rows.Count);
                     else cellInsert = new Cell(rgGui.Selection.Bounds.LeftColumn, rgGui.Selection.Bounds.TopRow);
                     // The target rectangle is built from the insert cell and the block's size so
                     // that exactly the pasted area is selected.
                     CellRect cpSelection = new CellRect(cellInsert, cbOri);
                     // The third argument is true only for Overwrite.
                     vwUpdate.RangeInsert(cellInsert, cbOri, plcDirection == Shared.Placement.Overwrite, false);
                     rgGui.SelectCells(cpSelection);
                     rgGui.GotoRow(cellInsert.Row);
                     }
                  }
               // The capture closes once per paste, so the entire paste is undone as one step.
               _ecUndo = vwUpdate.Source.EndCapture();
               return (true);
               }

            // This text branch runs only when no saved block path was found.
            String sClip = iData.GetData(typeof(String)) as String;
            if (sClip != null) {
               Cell cellInsert;
               // It uses the same insertion point rule as the block path.
               if(plcDirection == Shared.Placement.Append) cellInsert = new Cell(rgGui.Selection.Bounds.LeftColumn, vwUpdate.Rows.Count);
               else cellInsert = new Cell(rgGui.Selection.Bounds.LeftColumn, rgGui.Selection.Bounds.TopRow);
               DelimeterSet tokens;
               if (_formatDefault != null) tokens = Shared.ToDelimeters(_formatDefault);
               else tokens = DelimeterSet.CreateTAB();
               vwUpdate.Source.BeginCapture();
               Boolean bHavePriorValues;
               // The text is parsed after BeginCapture, with a cell size cap of
               // MAX_CELL_SIZE_DEFAULT.
               CellBlock cbOri = CellBlock.FromDelimetedText(sClip, tokens, true, ParserConstants.MAX_CELL_SIZE_DEFAULT, out bHavePriorValues);
               // Parsed text follows the same single-value and single-row overwrite rules;
               // anything else goes through RangeInsert, never through row or column inserts.
               if(plcDirection == Shared.Placement.Overwrite && cbOri.IsSingle()) {
                  vwUpdate.RangeSetValue(rgGui.Selection, cbOri[0, 0], false);
                  }
               else if(plcDirection == Shared.Placement.Overwrite && cbOri.IsBlock() && cbOri.Rows.Count == 1 && cbOri.Columns.Count == rgGui.Selection.Bounds.Width) {
                  vwUpdate.RangeSetValues(rgGui.Selection.Bounds, cbOri.GetRowData(0), false);
                  }
               else {
                  vwUpdate.RangeInsert(cellInsert, cbOri, plcDirection == Shared.Placement.Overwrite, false);
                  CellRect crTarget = new CellRect(cellInsert, cbOri);
                  rgGui.SelectCells(crTarget);
                  rgGui.GotoRow(cellInsert.Row);
                  }
               _ecUndo = vwUpdate.Source.EndCapture();
               return (true);
               }
            }
         // The method returns false when the source is not a View, or when the clipboard offered
         // neither a block path nor a string.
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
         // The View check is not made here, so an enabled paste can still return false from
         // Execute.
         if (target.Control is ICellSelectionContainer && ClipboardData.HaveClipboardData()) return CommandState.Executable;
         return CommandState.None;
         }
      #endregion
      }
}
