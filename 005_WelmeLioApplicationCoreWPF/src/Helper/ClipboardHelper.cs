using WelmeLio.Core.Text.Collections.ValueBag;
using WelmeLio.ApplicationCore.WPF.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    public static class ClipboardHelper
    {
        private const string _dropEffect = "Preferred DropEffect";
        private const int _effectCopy = 5;
        private const int _effectMove = 2;

        /// <summary>
        /// Check the clipboard for ant text data
        /// </summary>
        /// <returns>true if text being found is on the clipboard</returns>
        public static bool HasText()
        {
            IDataObject? doClipboard = Clipboard.GetDataObject();
            return doClipboard != null && HasText(doClipboard);
        }

        /// <summary>
        /// Test the given data aginst the various data formats supported for text
        /// </summary>
        /// <param name="dataObject">The data object in which to search for text data</param>
        /// <returns>true if text formatted data is present</returns>
        public static bool HasText(IDataObject? dataObject)
        {
            if (dataObject != null)
            {
                if (dataObject.GetDataPresent(DataFormats.UnicodeText) || dataObject.GetDataPresent(DataFormats.Text))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Method to determine if there is usable HTML Data (on the System Clipboard)
        /// </summary>
        /// <returns>True if usable HTML Data exists</returns>
        public static bool HasHTML()
        {
            try
            {
                return Clipboard.ContainsData(DataFormats.Html);
            }
            catch (Exception e)//Can happen if this hasn't been run inside an STA thread.
            {
                return false;
            }
        }

        /// <summary>
        /// Method to determine if there is usable HTML Data in a IDataObject (Clipboard)
        /// </summary>
        /// <param name="dataObject">A IDataObject returned from the GetDataObject method of the Clipboard object</param>
        /// <returns>True if usable HTML Data exists</returns>
        public static bool HasHTML(IDataObject? dataObject)
        {
            if (dataObject == null)
            {
                return false;
            }

            try
            {
                return dataObject.GetDataPresent(DataFormats.Html, false);
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static void SetText(string strData)
        {
            // An empty or null string leaves the current clipboard contents as they are rather
            // than clearing them.
            if (!string.IsNullOrEmpty(strData))
            {
                var doClipBoard = new DataObject();
                doClipBoard.SetData(DataFormats.UnicodeText, strData);

                SetDataObjectSafe(doClipBoard);
            }
        }

        /// <summary>
        /// True if the clipboard currently holds a file drop list.
        /// </summary>
        public static bool HasFiles()
        {
            IDataObject? doClipboard = DataObjectSafe();
            if (doClipboard == null)
            {
                return false;
            }

            try
            {
                return doClipboard.GetDataPresent(DataFormats.FileDrop);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Places a list of file paths on the clipboard. Also exposed as text (newline
        /// joined paths) so the plain path still works when pasting into a TextBox.
        /// </summary>
        public static void SetFiles(IEnumerable<string>? paths, bool move)
        {
            // Null and empty entries are dropped first; if none are left the clipboard is not
            // touched at all.
            List<string> list = Collect(paths);
            if (list.Count == 0)
            {
                return;
            }

            // Preferred DropEffect is a little-endian 32-bit value; 5 marks a copy and 2 marks a
            // move, which is what Explorer reads on paste.
            byte[] effect = BitConverter.GetBytes(move ? _effectMove : _effectCopy);
            MemoryStream effectStream = new MemoryStream(effect);

            DataObject data = new DataObject();
            data.SetData(DataFormats.FileDrop, list.ToArray());
            // The same paths joined by newlines, so a paste into a text box gets plain paths; for
            // example "a.txt" and "b.txt" give two lines.
            data.SetData(DataFormats.UnicodeText, string.Join(Environment.NewLine, list.ToArray()));
            // autoConvert is false so the drop effect stays as the raw stream and is never offered
            // under any other format.
            data.SetData(_dropEffect, effectStream, false);

            // copyData is true so the file list stays on the clipboard after this application
            // exits.
            SetDataObjectSafe(data, true);
        }

        /// <summary>
        /// Reads the file path list off the clipboard (empty if there are none).
        /// </summary>
        public static string[] GetFiles()
        {
            object? payload = GetDataObjectSafe(DataObjectSafe(), DataFormats.FileDrop);
            if (payload is string[] files)
            {
                return files;
            }

            // Anything other than a string array, including null from a failed read, gives an
            // empty array and never null.
            return new string[0];
        }

        /// <summary>
        /// True when the clipboard holds a cut (move) rather than a copy of the files.
        /// </summary>
        public static bool IsMove()
        {
            // A mask test rather than equality, so copy (5 = 4|1) never counts as move while 2
            // does; 0 from a missing or unreadable value means copy.
            return (ReadDropEffect(DataObjectSafe()) & _effectMove) == _effectMove;
        }

        /// <summary>
        /// Clears the entire contents of the clipboard. 
        /// </summary>
        public static void Clear()
        {
            try
            {
                Clipboard.Clear();
            }
            catch (COMException)
            {
                // Clipboard could be in use by another application
            }
            catch (Exception e)
            {
                // We don't have a clue what happened here - let somebody who cares' handle it.
            }
        }

        public static string GetClipboardText()
        {
            return GetClipboardText(Clipboard.GetDataObject());
        }

        public static string GetClipboardText(this IDataObject doClipboard)
        {
            return GetClipboardText(doClipboard, false); // Don't include HTML by default
        }

        public static string GetClipboardHTML()
        {
            return GetClipboardHTML(Clipboard.GetDataObject());
        }

        public static string GetClipboardText(this IDataObject doClipboard, bool includeHTML)
        {
            if (doClipboard == null)
            {
                return string.Empty;
            }

            // HTML wins over plain text only when asked for; then Unicode is tried before ANSI
            // text.
            if (includeHTML && doClipboard.GetDataPresent(DataFormats.Html))
            {
                // The "as string" cast gives null when HTML arrives as a stream; GetClipboardHTML
                // handles the stream shape.
                return doClipboard.GetDataObjectSafe(DataFormats.Html) as string;
            }

            if (doClipboard.GetDataPresent(DataFormats.UnicodeText))
            {
                return doClipboard.GetDataObjectSafe(DataFormats.UnicodeText) as string;
            }

            if (doClipboard.GetDataPresent(DataFormats.Text))
            {
                return doClipboard.GetDataObjectSafe(DataFormats.Text) as string;
            }

            return string.Empty;
        }

        public static string GetClipboardHTML(this IDataObject doClipboard)
        {
            if (doClipboard == null)
            {
                return string.Empty;
            }

            // Reading the HTML format can hand back a MemoryStream rather than a string
            // (IE and MS Office copy HTML as a stream) - calling ToString() on a stream
            // gives you the type name instead of the document, so handle each shape.
            string rawHTML = ReadHtmlData(doClipboard);
            if (string.IsNullOrEmpty(rawHTML))
            {
                return string.Empty;
            }

            // The raw clipboard copy is the HTML Clipboard format, which is prefixed with a
            // header block defining where the real document starts/ends
            ValueListBase<string, string> headers = Functions.ExtractHTMLExchangeHeaders(rawHTML);
            // The "#Content#" entry holds the document part that the exchange header marks out.
            string htmlContent = headers["#Content#"];

            if (string.IsNullOrEmpty(htmlContent))
            {
                // No header block (eg. a plain paste of an HTML fragment) - use as-is
                return rawHTML;
            }

            return htmlContent;
        }

        private static string ReadHtmlData(IDataObject dataObject)
        {
            if (dataObject == null)
            {
                return string.Empty;
            }

            object? rawData;
            try
            {
                if (!dataObject.GetDataPresent(DataFormats.Html, false))
                {
                    return string.Empty;
                }

                rawData = dataObject.GetData(DataFormats.Html, false);
            }
            catch (Exception)
            {
                // Couldn't read the html data.  Oh well.
                return string.Empty;
            }

            // An empty string falls through to the stream check and in the end gives an empty
            // result.
            if (rawData is string rawString && !string.IsNullOrEmpty(rawString))
            {
                return rawString;
            }

            if (rawData is MemoryStream dataStream)
            {
                // HTML on the clipboard is ascii/utf-8 encoded bytes - decode them as text
                if (dataStream.CanSeek)
                {
                    // The stream may already have been read, so it is rewound before decoding.
                    dataStream.Position = 0;
                }

                // leaveOpen is true so the clipboard's own stream is not disposed; detectEncoding
                // lets a BOM override UTF-8.
                using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8, true, 1024, true))
                {
                    return reader.ReadToEnd();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the data object safely
        /// </summary>
        /// <param name="doClipboard"></param>
        /// <param name="dataFormat"></param>
        /// <returns></returns>
        public static object? GetDataObjectSafe(this IDataObject doClipboard, string dataFormat)
        {
            if (doClipboard == null)
            {
                return null;
            }

            try
            {
                // Any exception, COM busy or otherwise, is swallowed and the caller gets null.
                return doClipboard.GetData(dataFormat);
            }
            catch (COMException comEx)
            {
                // Clipboard could be in use by another application
            }
            catch (Exception ex)
            {
                // We don't have a clue what happened here - let somebody who cares handle it.
            }

            return null;
        }

        public static object? GetDataObjectSafe(this IDataObject doClipboard, Type dataFormat)
        {
            if (doClipboard == null)
            {
                return null;
            }

            try
            {
                return doClipboard.GetData(dataFormat);
            }
            catch (COMException comEx)
            {
                // Clipboard could be in use by another application
            }
            catch (Exception ex)
            {
                // We don't have a clue what happened here - let somebody who cares handle it.
            }

            return null;
        }

        /// <summary>
        /// Set the DataObject on the clipboard safely
        /// </summary>
        /// <param name="doClipboard"></param>
        /// <param name="copyData"></param>
        public static void SetDataObjectSafe(this IDataObject doClipboard, bool copyData = false)
        {
            if (doClipboard == null)
            {
                return;
            }

            try
            {
                // Failures are swallowed, so a busy clipboard just leaves the old contents in
                // place with no error.
                Clipboard.SetDataObject(doClipboard, copyData);
            }
            catch (COMException comEx)
            {
                // Clipboard could be in use by another application
            }
            catch (Exception ex)
            {
                // We don't have a clue what happened here - let somebody who cares handle it.
            }
        }

        private static List<string> Collect(IEnumerable<string>? paths)
        {
            List<string> list = new List<string>();

            if (paths == null)
            {
                return list;
            }

            foreach (string path in paths)
            {
                // Only keep real paths
                if (!string.IsNullOrEmpty(path))
                {
                    list.Add(path);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the clipboard data object - nothing special here, just the safe accessor in one place.
        /// </summary>
        private static IDataObject? DataObjectSafe()
        {
            try
            {
                // Throws off an STA thread or when another process holds the clipboard; both give
                // null here.
                return Clipboard.GetDataObject();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the Preferred DropEffect value (5 = copy, 2 = move) off the data object.
        /// </summary>
        private static int ReadDropEffect(IDataObject dataObject)
        {
            if (dataObject == null)
            {
                return 0;
            }

            try
            {
                if (!dataObject.GetDataPresent(_dropEffect))
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }

            object? payload = GetDataObjectSafe(dataObject, _dropEffect);

            // A payload shorter than 4 bytes cannot hold the effect and is treated as 0.
            if (payload is byte[] bytes && bytes.Length >= 4)
            {
                return BitConverter.ToInt32(bytes, 0);
            }

            if (payload is MemoryStream stream)
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                bytes = new byte[4];

                // A short read means a truncated value, so it is reported as no effect rather than
                // a partial number.
                if (stream.Read(bytes, 0, bytes.Length) < 4)
                {
                    return 0;
                }

                return BitConverter.ToInt32(bytes, 0);
            }

            return 0;
        }
    }
}
