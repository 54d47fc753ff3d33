/*
 * Copies the buffered export Result to the clipboard as Unicode text. When the chosen format is
 * Html, it also adds the same text in HTML form to the same data object.
 */
#region " Imports "

using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.DataOperation.Output;
using WelmeLio.Core.Forms.Windows;

#endregion

namespace WelmeLio.Core.DynamicTable.GUI.ReportOutput
{
  public class ExportStorageClipBoard : ExportStorageBuffer
  {
    private TextDataFormat _dataFormat;

    public ExportStorageClipBoard(TextDataFormat dataFormat)
    {
      _dataFormat = dataFormat;
    }

    public void PutDataOnClipboard()
    {
      var objData = new DataObject();
      var strOutput = Result;

      objData.SetData(DataFormats.UnicodeText, true, strOutput);

      if (_dataFormat == TextDataFormat.Html)
        Functions.CopyHtmlToDataObject(strOutput, objData);

      // copy=true keeps the data after this process exits, and the call retries up to 10 times, 10
      // ms apart, while the clipboard is busy.
      Clipboard.SetDataObject(objData, true, 10, 10); // Make sure that other applications can paste
    }
  }
}
