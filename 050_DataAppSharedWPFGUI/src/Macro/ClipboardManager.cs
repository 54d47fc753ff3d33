using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;

namespace DataApp.Shared.WPFGUI.Macro
{
    /// <summary>
    /// Passes cell blocks between grids through the clipboard: the block is written to a file in
    /// the temp folder and the clipboard carries a small XML reference to that file.
    /// </summary>
    public static class ClipboardManager
    {
        public const string CellBlockFormat = "TextStoreEditable.CellBlock";
        private const string CellBlockFolder = "DataApp.Clipboard";

        /// <summary>
        /// Saves the block to a new file and returns the XML that refers to it.
        /// </summary>
        public static string SaveCellBlock(CellBlock cellBlock)
        {
            string folder = Path.Combine(Path.GetTempPath(), CellBlockFolder);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".cellblock");
            CellBlock.ToFile(path, cellBlock);

            return new XElement("CellBlock", new XAttribute("Path", path)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Removes the saved cell blocks the clipboard no longer points to.
        /// </summary>
        public static void CheckClipboardData()
        {
            string folder = Path.Combine(Path.GetTempPath(), CellBlockFolder);
            if (!Directory.Exists(folder))
                return;
            string current = GetCellBlockPath();
            foreach (string file in Directory.GetFiles(folder, "*.cellblock"))
            {
                if (string.Equals(file, current, StringComparison.OrdinalIgnoreCase))
                    continue;
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// The file of the block on the clipboard; null when the clipboard holds none or the file
        /// is gone.
        /// </summary>
        public static string GetCellBlockPath()
        {
            try
            {
                if (!Clipboard.ContainsData(CellBlockFormat))
                    return null;

                if (!(Clipboard.GetData(CellBlockFormat) is string xmlData) || xmlData.Length == 0)
                    return null;

                string path = (string)XElement.Parse(xmlData).Attribute("Path");
                return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a block saved by SaveCellBlock; null when it cannot be read.
        /// </summary>
        public static CellBlock LoadCellBlock(string path, bool newIDs)
        {
            try
            {
                return CellBlock.FromFile(path, newIDs);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the clipboard holds a cell block or text.
        /// </summary>
        public static bool HaveClipboardData()
        {
            try
            {
                return Clipboard.ContainsData(CellBlockFormat) || Clipboard.ContainsText();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
