/*
 * Copies the grid selection to the clipboard in two forms: a reference to a saved cell block and
 * text for other programs. Execute captures the selection into a CellBlock and saves it through
 * ClipboardData. It then builds the text from the single formatted value, or by running the CSV
 * export processor over the block into a buffer. The separator format comes from the call
 * parameter, then DefaultFormat, then a tab fallback. The clipboard is only touched when the
 * grid's data source is a View.
 */
namespace WelmeLio.Core.DynamicTable.GUI.Commands {
   using System;
   using System.Windows.Forms;
   using WelmeLio.Core.DynamicTable.Grid.Interfaces;
   using WelmeLio.Core.DynamicTable.Grid.Macro;
   using WelmeLio.Core.DynamicTable.CellOperation;
   using WelmeLio.Core.DynamicTable.Extensions;
   using WelmeLio.Core.DynamicTable.Interfaces;
   using WelmeLio.Core.DynamicTable.DataOperation.Output;
   using WelmeLio.Core.DynamicTable.ReportSource.Views;
   using View = WelmeLio.Core.DynamicTable.ReportSource.Views.View;
   using WelmeLio.Core.Forms.CommandStructure;
   using WelmeLio.Core.Forms.CommandStructure.Commands;
   using WelmeLio.Core.Forms.CommandStructure.Extension;
   using WelmeLio.Core.Forms.CommandStructure.Interfaces;
   using WelmeLio.Core.Architecture.Threading.Background;
   using WelmeLio.Core.Text.Gui.TabularParser.FormatList;
   using WelmeLio.Core.TextTable.Shared;

   public class CmdCopyView : CmdCopy {
      #region  Vars 

      /// <summary>
      /// This format is used when the caller passes none; when it is also null, copies are tab
      /// separated with headers.
      /// </summary>
      SeparatorFormat _formatDefault;
      #endregion
      #region Constructors

      CmdCopyView() {
      }
      #endregion
      #region  Properties 

      public SeparatorFormat DefaultFormat {
         get { return _formatDefault; }
         set { _formatDefault = value; }
      }
      #endregion
      #region Public Instancemethods 

      public override Boolean Execute(ITarget target, Object[] aobjParams) {
         ICellSelectionContainer dgGui = (ICellSelectionContainer)target.Control;
         SeparatorFormat format = aobjParams.GetParameterAt(0, (SeparatorFormat)null);

         // Other data sources skip everything below and the method still returns true.
         if(dgGui.DataSource is View) {
            String sNonText;
            IDataObject iDataObject = new DataObject();
            CellBlock cbClip = new CellBlock();
            dgGui.Selection.Capture(cbClip);
            // The block takes the selection's shape along with its captured cells before it is
            // saved.
            cbClip.UpdateShape(dgGui.Selection.Shape);
            String sReference = ClipboardData.SaveCellBlock(cbClip);
            // The custom format carries only the reference string returned by SaveCellBlock, not
            // the cell data itself.
            iDataObject.SetData("DynamicTable.CellBlock", sReference);
            // A single cell is copied as its displayed value alone, with no delimiters or header
            // row.
            if(cbClip.CellCount == 1) sNonText = cbClip.GetFormatedValue(0, 0);
            else {
               ExportProcessorCSV epCSV = null;
               // An explicit parameter wins over DefaultFormat.
               format = format ?? _formatDefault;
               DelimeterSet tokens;
               Boolean bIncludeHeader;
               Boolean bAlwaysSurround;
               if(format != null) {
                  tokens = Shared.ToDelimeters(format);
                  bAlwaysSurround = format.AlwaysSurround;
                  bIncludeHeader = format.IncludeHeader;
                  }
               else {
                  // The fallback is tab delimiters with headers and no forced surrounding of
                  // fields.
                  tokens = DelimeterSet.CreateTAB();
                  bAlwaysSurround = false;
                  bIncludeHeader = true;
                  }
               ExportStorageBuffer csStore = new ExportStorageBuffer();
               epCSV = new ExportProcessorCSV(csStore, tokens);
               epCSV.IncludeHeaders = bIncludeHeader;
               epCSV.AlwaysSurround = bAlwaysSurround;
               // The export emits display-formatted values, matching the GetFormatedValue text
               // used for a single cell.
               epCSV.UseDisplayFormat = true;
               ExportPump date = new ExportPump(cbClip, epCSV);
               // The pump runs with an empty monitor, and the buffer's Result is read straight
               // afterwards as the whole text.
               date.ExecuteTask(Monitor.Empty);
               sNonText = csStore.Result;
               }
            // The same text is offered as both Unicode text and CSV, with auto-conversion allowed.
            iDataObject.SetData(DataFormats.UnicodeText, true, sNonText);
            iDataObject.SetData(DataFormats.CommaSeparatedValue, true, sNonText);
            try {
               // Passing true keeps the data on the clipboard after the application exits. The two
               // 10s retry the call ten times, 10 ms apart, if the clipboard is busy.
               Clipboard.SetDataObject(iDataObject, true, 10, 10);
               }
            catch(Exception) {
               // The error is shown over the grid's owning form (null when the grid is not a
               // Control), and failure is reported.
               ClipboardData.ShowErrorMessage(Shared.FindForm(dgGui));
               return false;
               }
            }
         return (true);
         }
      #endregion
      #region Public static Methods 

      public static CommandState GetCommandState(ITarget target) {
         ICellSelectionContainer dgGui = (ICellSelectionContainer)target.Control;
         // Comparing the nullable result with false makes a null grid, or an empty selection,
         // yield None.
         if (dgGui?.Selection.IsEmpty() == false) return CommandState.Executable;

         return CommandState.None;
         }
      #endregion
      }
}
