/*
 * Searches the Windows registry for programs offering an edit verb for a configured list of
 * extensions and gathers them into a FileEditorCollection. For each extension, AddExtension reads
 * three registry locations, ProcessExtention follows the ProgIDs and OpenWithList entries found
 * there, ProcessCommands picks verbs whose name contains edit, and ProcessCommandLine records an
 * editor when the command's executable exists. FindEditors separately scans HKEY_CLASSES_ROOT for
 * content types with monitor progress.
 */
namespace WelmeLio.Core.IO.Editor {
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Microsoft.Win32;

	using WelmeLio.Core.Architecture.Threading.Background;
	using WelmeLio.Core.Text.Extensions;
	using WelmeLio.Core.WEB.Common.MIMETypes;

	public class FileEditorFinder {
		readonly FileEditorCollection _fileEditors = new FileEditorCollection();
		readonly List<string> _lstFileTypes = new List<string>();
		readonly MIMETypeFileMap _mimeTypes = new MIMETypeFileMap();

		#region Properties...
		public string FileTypeString {
			get {
				return _lstFileTypes.ToCompiledString('|');
			}
			// Only a non-empty value refills the list and rebuilds the MIME map; the list is kept
			// sorted, which sets the order AddEditors visits extensions.
			set {
				_lstFileTypes.Clear();
				if (!string.IsNullOrEmpty(value)) {
					_lstFileTypes.AddRange(value.CleanSplit(new[] { "|" }, new[] { ' ', '.' }));
					_lstFileTypes.Sort();
					_mimeTypes.Clear();
					_mimeTypes.AddExtentions(_lstFileTypes);
				}
			}
		}

		public IEnumerable<string> FileTypes {
			get {
				return _lstFileTypes;
			}
		}

		public FileEditorCollection FileEditors {
			get {
				return _fileEditors;
			}
		}
		#endregion //Properties...
		#region Methods...
		public void AddEditors(IMonitor monitor) {
			foreach (string s in _lstFileTypes) {
				AddExtension(monitor, s);
			}
		}

		public void FindEditors(IMonitor monitor) {
			// First get all type names and all MIME types that have associations.
			string[] fileTypes = Registry.ClassesRoot.GetSubKeyNames();
			monitor.Initialise(fileTypes.Length);
			// Stops early once the monitor no longer reports executing; progress counts keys done,
			// from 1 up to fileTypes.Length.
			for (int index = 0; index < fileTypes.Length && monitor.IsExecuting(); index++) {
				using (RegistryKey rkFileType = Registry.ClassesRoot.OpenSubKey(fileTypes[index])) {
					if (rkFileType != null) {
						string strContentType = GetContentType(rkFileType);
						if (!string.IsNullOrEmpty(strContentType)) {
							MIMEType.Parse(strContentType);
						}
					}
				}
				monitor.UpdateProgress(index + 1);
			}
			monitor.IsExecuting();
		}

		/// <summary>
		/// Checks, in order, the system association for the extension, the per-user Explorer
		/// choices and the class key of the extension itself; a missing key arrives as null and is
		/// skipped.
		/// </summary>
		void AddExtension(IMonitor monitor, string strExtention) {
			if (!strExtention.StartsWith("."))
				strExtention = "." + strExtention;
			using (Registry.ClassesRoot.OpenSubKey("SystemFileAssociations\\" + strExtention)) {
				ProcessCommands(strExtention, null, @"SystemFileAssociations\" + strExtention);
			}
			using (RegistryKey rkUser = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + strExtention)) {
				ProcessExtention(strExtention, rkUser, true);
			}
			using (RegistryKey rkMachine = Registry.ClassesRoot.OpenSubKey(strExtention)) {
				ProcessExtention(strExtention, rkMachine, false);
			}
			monitor.IsExecuting();
		}

		void ProcessExtention(string strExtention, RegistryKey rkFileType, bool bExplorer) {
			if (rkFileType != null) {
				ProcessLinkToCommand(strExtention, rkFileType.GetValue(null) as string);
				using (RegistryKey rkOpenWith = rkFileType.OpenSubKey("OpenWithProgids")) {
					if (rkOpenWith != null)
						foreach (string name in rkOpenWith.GetValueNames())
							ProcessLinkToCommand(strExtention, name);
				}
				using (RegistryKey rkOpenWith = rkFileType.OpenSubKey("OpenWithList")) {
					if (rkOpenWith != null) {
						// Under the Explorer key the program names are read as values, under
						// HKEY_CLASSES_ROOT as subkey names; both are then looked up as
						// extension\OpenWithList\program.
						if (bExplorer) {
							foreach (string strName in rkOpenWith.GetValueNames()) {
								string strProgram = rkOpenWith.GetValue(strName) as string;
								ProcessCommands(strExtention, strProgram, strExtention + @"\OpenWithList\" + strProgram);
							}
						} else {
							foreach (string strName in rkOpenWith.GetSubKeyNames())
								ProcessCommands(strExtention, strName, strExtention + @"\OpenWithList\" + strName);
						}
					}
				}
			}
		}

		void ProcessLinkToCommand(string strExtention, string strClass) {
			if (string.IsNullOrEmpty(strClass))
				return;
			using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(strClass)) {
				if (rk != null)
					ProcessCommands(strExtention, rk.GetValue(null) as string, strClass);
			}
		}

		/// <summary>
		/// strPath is relative to HKEY_CLASSES_ROOT; every verb containing edit, ignoring case, is
		/// read, so one key can add several editors.
		/// </summary>
		void ProcessCommands(string strExtention, string strName, string strPath) {
			if (string.IsNullOrEmpty(strPath))
				return;
			using (RegistryKey rkCommands = Registry.ClassesRoot.OpenSubKey(strPath + @"\shell")) {
				if (rkCommands != null)
					foreach (string strShell in rkCommands.GetSubKeyNames())
						if (strShell.IndexOf("edit", StringComparison.OrdinalIgnoreCase) != -1)
							using (RegistryKey rkCommand = Registry.ClassesRoot.OpenSubKey(strPath + @"\shell\" + strShell + @"\command")) {
								if (rkCommand != null) {
									string strCommand = rkCommand.GetValue(null) as string;
									ProcessCommandLine(strExtention, strName, strCommand);
								}
							}
			}
		}

		void ProcessCommandLine(string strExtention, string strName, string strCommandLine) {
			if (string.IsNullOrEmpty(strCommandLine))
				return;
			string strEXEPath;
			string strCommand = string.Empty;
			int startIndex = 0;
			int finalIndex = 0;
			// A quoted command ends the path at the closing quote: "C:\e.exe" /x %1 gives
			// startIndex 1, finalIndex 9, path C:\e.exe and arguments " /x %1", trimmed later by
			// the CommandLine setter. An unquoted one splits at the first space; with no split
			// point the whole line is the path.
			if (strCommandLine.StartsWith("\"")) {
				startIndex = 1;
				finalIndex = strCommandLine.IndexOf("\"", startIndex, StringComparison.OrdinalIgnoreCase);
			} else {
				startIndex = 0;
				finalIndex = strCommandLine.IndexOf(" ", startIndex, StringComparison.OrdinalIgnoreCase);
			}
			if (finalIndex - startIndex > 0) {
				strEXEPath = strCommandLine.Substring(startIndex, finalIndex - startIndex);
				strCommand = strCommandLine.Substring(finalIndex + 1, strCommandLine.Length - finalIndex - 1);
			} else {
				strEXEPath = strCommandLine;
			}
			if (File.Exists(strEXEPath)) {
				// Arguments without a %1 placeholder are dropped. The name is set only when the
				// editor has none, so the first name found wins, while Extension and CommandLine
				// are overwritten by the latest command for that executable.
				if (!strCommand.Contains("%1"))
					strCommand = string.Empty;
				if (string.IsNullOrEmpty(strName))
					strName = Path.GetFileNameWithoutExtension(strEXEPath);
				FileEditor fi = _fileEditors.Add(strEXEPath);
				if (string.IsNullOrEmpty(fi.Name))
					fi.Name = strName;
				fi.Extension = strExtention;
				fi.CommandLine = strCommand;
			}
		}

		string GetContentType(RegistryKey rkFileType) {
			// Tries the value name with a space first, then without; a non-string value reads as
			// null.
			string strContentType = rkFileType.GetValue("Content Type", string.Empty) as string;
			if (string.IsNullOrEmpty(strContentType))
				strContentType = rkFileType.GetValue("ContentType", string.Empty) as string;
			return strContentType;
		}
		#endregion //Methods...
	}
}
