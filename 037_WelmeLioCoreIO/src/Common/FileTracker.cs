/*
 * Keeps one file path and caches its attributes, size and last write time, so callers can ask
 * whether the file changed since a snapshot. Open sets the path, refreshes the cache and snapshots
 * size and time; HasCHanged refreshes and compares against that snapshot; Sync retakes it. Every
 * read of the file system goes through _Refresh, and _Reset clears the cache and snapshot, plus
 * the path when closing.
 */
namespace WelmeLio.Core.IO.Common {
	using System;
	using System.IO;

	using WelmeLio.Core.IO.Extentions;

	public class FileTracker : IFileTracker {
		string _filePath;
		string _fileName;
		string _fileExtension;
		string _fileLocation;

		bool _fileExists;
		FileAttributes? _fileAttributes;
		long? _fileSize;
		DateTime? _fileLastWrite;

		DateTime? _prevLastWrite;
		long? _prevSize;

		bool _bHoldChangeCheck;

		public FileTracker() {
		}

		#region Properties...
		public string FilePath {
			get {
				return _filePath;
			}
		}

		public string Name {
			get {
				return _fileName;
			}
		}

		public string Extension {
			get {
				return _fileExtension;
			}
		}

		public string Location {
			get {
				return _fileLocation;
			}
		}

		public bool FileExists {
			get {
				return _fileExists;
			}
		}

		public bool ReadOnly {
			get {
				return _fileAttributes != null && (_fileAttributes & FileAttributes.ReadOnly) != 0;
			}
		}

		public FileAttributes? Attributes {
			get {
				return _fileAttributes;
			}
		}

		public long? FileSize {
			get {
				return _fileSize;
			}
		}

		public DateTime? LastWrite {
			get {
				return _fileLastWrite;
			}
		}

		public bool HoldChangeCheck {
			get {
				return _bHoldChangeCheck;
			}
			set {
				_bHoldChangeCheck = value;
			}
		}

		public string SizeDescription {
			get {
				return _fileSize == null ? null : _fileSize.Value.SizeDescription();
			}
		}

		public string AttributesDescription {
			get {
				return _fileAttributes == null ? null : _fileAttributes.Value.ToString();
			}
		}
		#endregion //Properties...

		#region Methods...
		/// <summary>
		/// A path equal to the current one, ignoring case, is not reread; the snapshot is still
		/// taken from the cached values and false is returned.
		/// </summary>
		public bool Open(string strFileName) {
			bool bChanged = false;
			if (!IsCurrent(strFileName)) {
				if (string.IsNullOrEmpty(strFileName)) {
					_Reset(true);
				} else {
					_UpdatePath(strFileName);
					_Refresh();
				}
				bChanged = true;
			}
			_prevLastWrite = _fileLastWrite;
			_prevSize = _fileSize;
			return bChanged;
		}

		public bool Refresh() {
			return _Refresh();
		}

		/// <summary>
		/// The snapshot is cleared first, so a file that is missing now leaves it empty.
		/// </summary>
		public void Sync() {
			_prevLastWrite = null;
			_prevSize = null;
			if (_Refresh()) {
				_prevLastWrite = _fileLastWrite;
				_prevSize = _fileSize;
			}
		}

		public bool HasPath() {
			return !string.IsNullOrEmpty(_filePath);
		}

		/// <summary>
		/// This doesn't move the snapshot, so it keeps returning true until Open or Sync retakes
		/// it. A missing file returns false, and because _Refresh then clears the snapshot, the
		/// file reappearing later reports a change.
		/// </summary>
		public bool HasCHanged() {
			if (_bHoldChangeCheck)
				return false;
			if (_Refresh()) {
				if (_StampEqual(_prevLastWrite, _fileLastWrite))
					return _prevSize != _fileSize;
				return true;
			}
			return false;
		}

		public bool IsCurrent(string strPathCompare) {
			return String.Compare(_filePath, strPathCompare, StringComparison.OrdinalIgnoreCase) == 0;
		}

		public void Close() {
			_Reset(true);
		}
		#endregion //Methods...

		#region Helpers...
		void _UpdatePath(string strFileName) {
			if (!string.IsNullOrEmpty(strFileName)) {
				_filePath = strFileName;
				_fileName = Path.GetFileName(strFileName);
				// Dots are trimmed, so notes.txt gives txt.
				_fileExtension = Path.GetExtension(strFileName).Trim(new[] { '.' });
				_fileLocation = Path.GetDirectoryName(strFileName);
			}
		}

		bool _Refresh() {
			if (string.IsNullOrEmpty(_filePath))
				return false;
			try {
				FileInfo fi = new FileInfo(_filePath);
				_fileExists = fi.Exists;
				if (_fileExists) {
					_fileAttributes = fi.Attributes;
					_fileSize = fi.Length;
					_fileLastWrite = fi.LastWriteTime;
				} else {
					_Reset(false);
				}
			} catch (IOException) {
				_Reset(false);
			}
			return _fileExists;
		}

		void _Reset(bool includePath) {
			if (includePath) {
				_filePath = null;
				_fileName = null;
				_fileExtension = null;
				_fileLocation = null;
			}
			_fileExists = false;
			_fileAttributes = null;
			_fileSize = null;
			_fileLastWrite = null;
			_prevLastWrite = null;
			_prevSize = null;
		}

		bool _StampEqual(DateTime? dtStored, DateTime? dtNew) {
			if (dtStored == null) {
				return false;
			}
			if (dtNew == null) {
				return false;
			}
			// When either stamp has zero milliseconds, stamps less than a second apart count as
			// equal: 10:00:00.000 and 10:00:00.600 differ by 0.6 s and match.
			if (dtStored.Value.Millisecond == 0 || dtNew.Value.Millisecond == 0) {
				if (Math.Abs((dtNew.Value - dtStored.Value).TotalSeconds) < 1) {
					return true;
				}
			}
			return dtStored == dtNew;
		}
		#endregion //Helpers...
	}
}
