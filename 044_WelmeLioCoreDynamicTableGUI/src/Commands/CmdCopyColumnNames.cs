/*
 * Copies column names from a grid to the clipboard as plain text. Execute takes the grid from the
 * target's control. It then copies either the names of all selected columns joined by tabs or the
 * single name of the column last hit. GetCommandState enables the command only when the grid
 * exists and has a non-empty selection.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using System.Windows.Forms;
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.Interfaces;
   using WelmeLio.Core.DynamicTable.ReportSource;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Extension;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;
   using WelmeLio.Core.Text.Gui.TabularParser.FormatList;

   public class CmdCopyColumnNames : ICommand {
      #region Constructors

      CmdCopyColumnNames() {
      }
      #endregion
      #region ICommand Implementation 

      public Boolean Execute(ITarget target, Object[] aobjParams) {
         ICellSelectionContainer dgGui = (ICellSelectionContainer)target.Control;
         // The first call parameter can force the multi-name mode; if no parameter is given, it
         // starts as false.
         Boolean bHeaderNames = aobjParams.GetParameterAt(0, false);
         var sb = new System.Text.StringBuilder();
         // A column selection also switches to multi-name mode when the last clicked column is
         // among the selected ones. For example, with columns 2 to 4 selected and column 3 hit,
         // all three names are copied.
         if(!bHeaderNames && dgGui.Selection.IsColumns()) bHeaderNames = dgGui.Selection.ContainsColumn(dgGui.LastColumnIndexHit);
         if(bHeaderNames) {
            foreach(Column col in dgGui.Selection.CellColumns()) {
               // A tab goes between names but never before the first, so three columns give
               // "A\tB\tC".
               if(sb.Length > 0) sb.Append('\t');
               sb.Append(col.Name);
            }
         }
         else sb.Append(dgGui.DataSource.Columns[dgGui.LastColumnIndexHit].Name);
         Clipboard.SetText(sb.ToString());
         return true;
      }


      #endregion
      #region Public Instancemethods 

      public static CommandState GetCommandState(ITarget target) {
         ICellSelectionContainer dgGui = (ICellSelectionContainer)target.Control;
         if(dgGui != null && !dgGui.Selection.IsEmpty()) return CommandState.Executable;
         return CommandState.None;
      }
      #endregion
   }
}
