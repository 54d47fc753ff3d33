using System.Text;
using System.Windows;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataApp.Shared.WPFGUI.Macro
{
    /// <summary>
    /// Reads items an application put on the clipboard as UTF-8 JSON under its own format.
    /// </summary>
    public static class InteractiveExchangeShared
    {
        public static bool HasExchangeData(IDataObject dataObject, string format)
        {
            return dataObject != null && dataObject.GetDataPresent(format);
        }

        /// <summary>
        /// The items, or null when the clipboard holds none of the format.
        /// </summary>
        public static T[] StartExchange<T>(IDataObject dataObject, string format)
        {
            if (!HasExchangeData(dataObject, format))
                return null;
            object data = dataObject.GetData(format);
            string json = data is byte[] bytes ? Encoding.UTF8.GetString(bytes) : data as string;
            if (data is System.IO.Stream stream)
            {
                using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                    json = reader.ReadToEnd();
            }
            return string.IsNullOrEmpty(json) ? null : JSON.Decode<T[]>(json);
        }
    }
}
