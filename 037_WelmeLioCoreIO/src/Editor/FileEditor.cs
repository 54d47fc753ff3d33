/*
 * Describes one external program that can edit a file type: its executable path, a display name,
 * an extension and an argument template. The path is fixed at construction and is the identity
 * used for equality, hashing, ordering and as the key in the owning FileEditorCollection. Each
 * setter normalises its value and bumps ChangeCount only when the value actually changes.
 */
namespace WelmeLio.Core.IO.Editor {
	using System;
	using System.IO;
	using System.Text.RegularExpressions;

	#region FileEditor...
	public class FileEditor {
		#region Types...
		internal enum Difference {
			None,
			Visual,
			Structure
		}
		#endregion //Types...
		#region Variables...
		FileEditorCollection _ccParent;

		int _intChangeCount;

		const int c_intMaxNameLength = 256;

		string _strName = string.Empty;
		string _strExtension = string.Empty;
		string _strCommandLine = string.Empty;
		readonly string _strExePath = string.Empty;
		#endregion //Variables...
		#region Construction...
		public FileEditor(string strExePath) {
			_strExePath = strExePath;
		}

		/// <summary>
		/// Copies values and change count but not Parent; the copying collection sets that.
		/// </summary>
		internal FileEditor(FileEditor colCopy) {
			_strName = colCopy._strName;
			_strExtension = colCopy._strExtension;
			_strExePath = colCopy._strExePath;
			_strCommandLine = colCopy._strCommandLine;
			_intChangeCount = colCopy._intChangeCount;
		}
		#endregion //Construction...
		#region Properties...
		public FileEditorCollection Parent {
			get {
				return _ccParent;
			}
			internal set {
				_ccParent = value;
			}
		}

		public string Name {
			get {
				return _strName;
			}
			set {
				// CleanName turns each whitespace character into a space, trims, and cuts to 256
				// characters; a change in letter case alone does not count as a change.
				value = CleanName(value);
				if (String.Compare(value, _strName, StringComparison.OrdinalIgnoreCase) != 0) {
					_strName = value;
					_FireChanged();
				}
			}
		}

		public string Extension {
			get {
				return _strExtension;
			}
			set {
				// Removes every non-word character, so .txt is stored as txt.
				value = Regex.Replace(value, @"\W", string.Empty);
				if (!Equals(value, _strExtension)) {
					_strExtension = value;
					_FireChanged();
				}
			}
		}

		public string ExePath {
			get {
				return _strExePath;
			}
		}

		public string CommandLine {
			get {
				return _strCommandLine;
			}
			set {
				value = value.Trim();
				if (!Equals(value, _strCommandLine)) {
					_strCommandLine = value;
					_FireChanged();
				}
			}
		}

		public int ChangeCount {
			get {
				return _intChangeCount;
			}
			internal set {
				_intChangeCount = value;
			}
		}
		#endregion //Properties...
		#region Methods...
		public bool IsValid() {
			if (string.IsNullOrEmpty(_strExtension))
				return false;
			if (!File.Exists(_strExePath))
				return false;
			return true;
		}

		public void Delete() {
			if (_ccParent != null)
				_ccParent.Remove(this);
		}
		#endregion //Methods...
		#region Helpers...
		public static string CleanName(string strSource) {
			strSource = Regex.Replace(strSource, @"\s", " ").Trim();
			if (strSource.Length > c_intMaxNameLength)
				return strSource.Substring(0, c_intMaxNameLength);
			return strSource;
		}

		void _FireChanged() {
			_intChangeCount++;
		}
		#endregion //Helpers...
		#region Common...
		public override string ToString() {
			return _strExePath;
		}

		public override bool Equals(object obj) {
			return CompareTo(obj) == 0;
		}

		public override int GetHashCode() {
			return _strExePath.GetHashCode();
		}

		/// <summary>
		/// Compares ordinally by executable path against another editor or a raw path string; any
		/// other object, null included, gives -1, so Equals returns false for it.
		/// </summary>
		public int CompareTo(Object obj) {
			FileEditor fw = obj as FileEditor;
			if (fw != null)
				return String.CompareOrdinal(_strExePath, fw._strExePath);
			string strPath = obj as string;
			if (strPath != null)
				return String.CompareOrdinal(_strExePath, strPath);
			return -1;
		}
		#endregion //Common...
	}
	#endregion //FileEditor...
}
