/*
 * Collects export text in a buffer and puts it on the Windows clipboard as Unicode text, and also
 * in HTML clipboard format when constructed with TextDataFormat.Html. Call PutDataOnClipboard only
 * after the export has filled Result.
 */
using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.DataOperation.Output;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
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
            IDataObject data = new DataObject();

            var strResult = this.Result;
            data.SetData(DataFormats.UnicodeText, true, strResult);

            if (_dataFormat == TextDataFormat.Html)
            {
                WelmeLio.Core.Forms.Windows.Functions.CopyHtmlToDataObject(strResult, data);
            }

            // copy=true keeps the data on the clipboard after the application exits, and the call
            // retries up to 10 times with a 10 ms delay.
            Clipboard.SetDataObject(data, true, 10, 10);
        }
    }
}
