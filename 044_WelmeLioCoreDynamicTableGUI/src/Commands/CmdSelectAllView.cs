/*
 * Selects every cell of a View-backed grid, and a call parameter decides whether the selection is
 * added to. GetCommandState enables the command for any grid whose data source has at least one
 * row.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.ReportSource.Views;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Commands;
   using WelmeLio.Core.Forms.CommandStructure.Extension;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;

   public class CmdSelectAllView : CmdSelectAll {
      #region Constructors

      CmdSelectAllView() {
      }
      #endregion
      #region Public Instance Methods 

      public override Boolean Execute(ITarget target, Object[] aobjParams) {
         ICellSelectionContainer reportGui = (ICellSelectionContainer)target.Control;
         // This flag is passed straight to SelectAll and defaults to false.
         Boolean bAddSelection = aobjParams.GetParameterAt(0, false);
         if(reportGui.DataSource is View) {
            reportGui.SelectAll(bAddSelection);
            return (true);
            }
         // For non-View sources the method returns false without selecting anything.
         return (false);
         }
      #endregion
      #region Public static Methods

      public static CommandState GetCommandState(ITarget target) {
         ICellSelectionContainer dgGui = target.Control as ICellSelectionContainer;
         // Any source with rows enables the command, even though Execute acts only on a View.
         if (dgGui?.DataSource != null && dgGui.DataSource.Rows.Count > 0) return CommandState.Executable;
         return CommandState.None;
         }
      #endregion
      }
}
