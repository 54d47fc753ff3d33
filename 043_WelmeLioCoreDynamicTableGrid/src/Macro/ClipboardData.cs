using System;
using System.IO;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.Core.DynamicTable.Grid.Macro
{
	public static class ClipboardData
	{
		public static void ShowErrorMessage(Form frmOwner)
		{
			string		strProcess		= ClipboardExt.GetLockingWindowText();
			string		strMessage		= "Apologies but the clipboard operation failed.";

			// If we have a process name then append it to the error message
			if (!string.IsNullOrEmpty(strProcess))
				strMessage += string.Format("\n\nIt appears to be locked by '{0}'.", strProcess);

		
			// Show error message with the locking process
			MessageBox.Show(frmOwner, strMessage, "Clipboard Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		// Cell saving and loading
		public static string SaveCellBlock(CellBlock cellSave)
		{
			// Delete and write are tried up to 10 times with no delay, since the file may still be
			// held open. After the last failure the path is returned anyway, even though the file
			// may not exist.
			int nTries = 10;
			string strSavePath = string.Format("{0}{1}ClipData.bin", TempDataPath, Path.DirectorySeparatorChar);

			// Save to file
			do
			{
				try
				{
					File.Delete(strSavePath);
					CellBlock.ToFile(strSavePath, cellSave);
					nTries = 0;
				}
				catch(Exception ex)
				{
					AppLog.Output.WriteError("Saving cell block", "Clipboard Data", ex);

					nTries--;
				}
			}
			while(nTries > 0);

			// Checking for clipboard text/data
			CheckClipboardData();

			// Return the path used
			return strSavePath;
		}

		/// <summary>
		/// Create an in memory cell block from the given file
		/// </summary>
		public static CellBlock LoadCellBlock(string strBlockPath, bool bNewIDs)
		{
			// Return value
			CellBlock cellOut = null;
			int nTries = 10;

			// Read to file
			do
			{
				try
				{
					// If every attempt fails, null is returned and callers must handle it.
					cellOut = CellBlock.FromFile(strBlockPath, bNewIDs);
					nTries = 0;
				}
				catch(Exception ex)
				{
					AppLog.Output.WriteError("Loading cell block", "Clipboard Data", ex);
					nTries--;
				}
			}
			while(nTries > 0);

			// Checking for clipboard text/data
			CheckClipboardData();

			// Return the block read
			return cellOut;
		}

		public static string GetCellBlockPath()
		{
			string strFilePath = string.Empty;

			// Check if we have something in the clipboard
			if (Clipboard.ContainsData(CellBlockFormat))
				strFilePath = Clipboard.GetData(CellBlockFormat) as string;

			return strFilePath;
		}

		// Clipboard changing detection
		public static bool HaveClipboardData()
		{
			// The result is cached until CheckClipboardData resets it, which avoids repeated
			// clipboard access. A failed query is cached as false.
			if (!_bHaveClipboardData.HasValue)
			{
				try
				{
					_bHaveClipboardData = Clipboard.ContainsData(CellBlockFormat) || Clipboard.ContainsText();
				}
				catch(Exception)
				{
					_bHaveClipboardData = false;
					// when doing a remote session you will get a 'Clipboard is locked' exception, so we handle this occurance
				}
			}

			// Return value
			return _bHaveClipboardData.Value;
		}

		public static bool HaveClipboardText()
		{
			if (!_bHaveClipboardText.HasValue)
			{
				try
				{
					_bHaveClipboardText = Clipboard.ContainsText();
				}
				catch(Exception)
				{
					_bHaveClipboardText = false;
					// when doing a remote session you will get a 'Clipboard is locked' exception, so we handle this occurance
				}
			}

			// Return value
			return _bHaveClipboardText.Value;
		}

		public static void CheckClipboardData()
		{
			_bHaveClipboardData = null;
			_bHaveClipboardText = null;
		}

		public const string CellBlockFormat = "DynamicTable.CellBlock";
		static bool? _bHaveClipboardData = null;
		static bool? _bHaveClipboardText = null;


		// File path retrieval
		private static string TempDataPath 
		{ 
			get
			{
				// Cache dir path
				if (_strTempDataPath == null)
				{
					// GetTempPath already ends with a separator, so this path contains a doubled
					// separator. The directory is created once, on first use.
					_strTempDataPath = Path.GetTempPath() + Path.DirectorySeparatorChar + "DynamicTable";
					Directory.CreateDirectory(_strTempDataPath);
				}
				return _strTempDataPath;
			}
		}

		// Data paths
		private static string _strTempDataPath = null;
	}
}
