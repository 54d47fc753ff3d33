/*
 * Stores cell blocks as a single file in a temp folder and reads them back from a path, which
 * GetCellBlockPath fetches from the clipboard under the CellBlockFormat name. Saving and loading
 * each make up to ten attempts and log every failure. Two nullable flags cache whether the
 * clipboard holds cell data or text; each is computed on first query, and CheckClipboardData
 * clears both, which save and load do after finishing.
 */
using System;

// Other sub-projects
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.Architecture.Logging;

//Foreign sources
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using WelmeLio.Windows.API.Helper;
using WelmeLio.Core.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Macro
{
    public static class ClipboardData
    {
        #region Constants
        public const string CellBlockFormat = "DynamicTable.CellBlock";
        #endregion

        #region Static Variables
        /// <summary>
        /// null means not yet checked; CheckClipboardData resets both flags to null so the next
        /// query asks the clipboard again.
        /// </summary>
        private static bool? _bHaveClipboardData = null;
        private static bool? _bHaveClipboardText = null;
        private static string _strTempDataPath;
        #endregion

        /// <summary>
        /// Tells the user what to do when putting things on the clipboard fails
        /// </summary>
        public static void ShowErrorMessage(Form frmOwner)
        {
            // Names the window holding the clipboard when one is found; an empty or null result
            // leaves the message generic.
            string strProgram = ClipboardExt.GetLockingWindowText();
            string strReport = "Apologies but the clipboard operation failed.";
            if (!String.IsNullOrEmpty(strProgram))
            {
                strReport = strReport + "\n\nIt appears to be locked by '" + strProgram + "'.";
            }
            MessageBox.Show(frmOwner, strReport, "Grid Editor Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static string SaveCellBlock(CellBlock cellSave)
        {
            // Get the data file name.
            string strPath = TempDataPath + Path.DirectorySeparatorChar + "ClipData.bin";
            // Up to 10 attempts of delete-then-write: success sets iTry to 0 to leave the loop,
            // and each exception is logged and uses up one attempt. After ten failures the path is
            // still returned and no error is raised.
            int iTry = 10;
            do
            {
                try
                {
                    // File.Delete does not throw when the file is absent, so the first save works
                    // with no earlier file in place.
                    File.Delete(strPath);
                    CellBlock.ToFile(strPath, cellSave);
                    iTry = 0;
                }
                catch (Exception ex)
                {
                    Logging.WriteError("Saving cell block", "Clipbaord Data", ex);
                    iTry--;
                }
            } while (iTry > 0);

            // Clears the cached flags, since the clipboard's state may now differ from what they
            // recorded.
            CheckClipboardData();

            return strPath;
        }

        public static CellBlock LoadCellBlock(string strBlockPath, bool bNewIDs)
        {
            CellBlock cb = null;

            // Same ten-attempt loop as SaveCellBlock; if every attempt throws, cb stays null and
            // null is returned.
            int iTry = 10;

            do
            {
                try
                {
                    cb = CellBlock.FromFile(strBlockPath, bNewIDs);
                    iTry = 0;
                }
                catch (Exception ex)
                {
                    Logging.WriteError("Loading cell block", "Clipbaord Data", ex);
                    iTry--;
                }
            } while (iTry > 0);

            CheckClipboardData();

            return cb;
        }

        /// <summary>
        /// Returns String.Empty, not null, when the format is absent; the stored object is cast to
        /// string, so any other type under that name throws InvalidCastException.
        /// </summary>
        public static string GetCellBlockPath()
        {
            if (Clipboard.ContainsData(CellBlockFormat))
            {
                return (string)Clipboard.GetData(CellBlockFormat);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Built and created on first use only; Directory.CreateDirectory does nothing when the
        /// folder already exists.
        /// </summary>
        private static string TempDataPath
        {
            get
            {
                if (_strTempDataPath == null)
                {
                    _strTempDataPath = Path.GetTempPath() + Path.DirectorySeparatorChar + "DynamicTable";
                    Directory.CreateDirectory(_strTempDataPath);
                }
                return _strTempDataPath;
            }
        }

        public static bool HaveClipboardData()
        {
            if (_bHaveClipboardData == null)
            {
                try
                {
                    // True for either a cell block or plain text; any clipboard exception caches
                    // false until the next CheckClipboardData.
                    _bHaveClipboardData = Clipboard.ContainsData(CellBlockFormat) || Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    _bHaveClipboardData = false;
                }
            }
            return (bool)_bHaveClipboardData;
        }

        public static bool HaveClipboardText()
        {
            if(_bHaveClipboardText == null)
            {
                try
                {
                    // Same caching as HaveClipboardData: an exception is remembered as false until
                    // the flags are reset.
                    _bHaveClipboardText = Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    _bHaveClipboardText = false;
                }
            }
            return (bool)_bHaveClipboardText;
        }

        /// <summary>
        /// Resets the cached clipboard flags so that they are checked again on next use.
        /// </summary>
        public static void CheckClipboardData()
        {
            _bHaveClipboardData = null;
            _bHaveClipboardText = null;
        }
	
    }
}
