/*
 * Wraps another tracker and passes through only its read members plus HasCHanged and IsCurrent, so
 * whoever holds it can query the file but can't open, close, sync or hold change checks. Every
 * call reads the wrapped tracker at the time of the call.
 */
namespace WelmeLio.Core.IO.Common {
	using System;
	using System.IO;
	#region FileTrackerReadOnly...
	public class FileTrackerReadOnly : IFileTracker {
		readonly IFileTracker _fileTracker;

		public FileTrackerReadOnly(IFileTracker fileTracker) {
			_fileTracker = fileTracker;
		}

		#region Properties
		public string FilePath {
			get {
				return _fileTracker.FilePath;
			}
		}

		public string Name {
			get {
				return _fileTracker.Name;
			}
		}

		public string Extension {
			get {
				return _fileTracker.Extension;
			}
		}

		public string Location {
			get {
				return _fileTracker.Location;
			}
		}

		public bool FileExists {
			get {
				return _fileTracker.FileExists;
			}
		}
		public bool ReadOnly {
			get {
				return _fileTracker.ReadOnly;
			}
		}
		public FileAttributes? Attributes {
			get {
				return _fileTracker.Attributes;
			}
		}

		public long? FileSize {
			get {
				return _fileTracker.FileSize;
			}
		}

		public DateTime? LastWrite {
			get {
				return _fileTracker.LastWrite;
			}
		}

		public string SizeDescription {
			get {
				return _fileTracker.SizeDescription;
			}
		}

		public string AttributesDescription {
			get {
				return _fileTracker.AttributesDescription;
			}
		}
		#endregion //Properties

		#region Methods...
		/// <summary>
		/// This still refreshes the wrapped tracker's cached fields, since HasCHanged rereads the
		/// file there.
		/// </summary>
		public bool HasCHanged() {
			return _fileTracker.HasCHanged();
		}

		public bool IsCurrent(string strPathCompare) {
			return _fileTracker.IsCurrent(strPathCompare);
		}
		#endregion //Methods...
	}
	#endregion //FileTrackerReadOnly...
}
