/*
 * Copies job rules to the clipboard as JSON and reads them back. The JSON is stored both as plain
 * text and as UTF-8 bytes under a custom format. Parsing on read is handed to the shared exchange
 * helper under that same format.
 */
using DataApp.Shared.WPFGUI.Macro;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.Text.Serialisation.JSON;
using System.Windows;
using DataStream.Engine.Job.Interface;
using System.Text;

namespace DataStream.WPFGUI.Macro
{
    public class InteractiveExchangeJob
    {
        public const string ClipboardFormatJob = "Job.json.exchange";

        #region Write

        public static bool ToClipBoard(IJobRule[] document)
        {
            IDataObject dataObject = new DataObject();

            var json = JSON.Encode(document);
            // When encoding yields nothing, an empty data object still replaces the clipboard
            // contents, and the method still returns true.
            if (!string.IsNullOrEmpty(json))
            {
                dataObject.SetData(DataFormats.Text, json);
                dataObject.SetData(ClipboardFormatJob, Encoding.UTF8.GetBytes(json));
            }

            ClipboardHelper.SetDataObjectSafe(dataObject, copyData: false);

            return true;
        }
        #endregion
        #region Read

        public static IJobRule[] JobsFromClipBoard()
        {
            var clipBoard = Clipboard.GetDataObject();
            return InteractiveExchangeShared.StartExchange<IJobRule>(clipBoard, ClipboardFormatJob);
        }

        public static bool HasJobClipboardData()
        {
            // Clipboard access can throw, for example while another process holds the clipboard,
            // so any failure is reported as no job data.
            try
            {
                var clipBoard = Clipboard.GetDataObject();
                return InteractiveExchangeShared.HasExchangeData(clipBoard, ClipboardFormatJob);

            }
            catch { }

            return false;
        }
        #endregion
    }
}
