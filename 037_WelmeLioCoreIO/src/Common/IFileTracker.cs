namespace WelmeLio.Core.IO.Common {
	using System;
	using System.IO;

	/// <summary>
	/// Read view of one tracked file, as FileTracker keeps it and FileTrackerReadOnly hands it on.
	/// </summary>
	public interface IFileTracker {
		string FilePath { get; }
		string Name { get; }
		string Extension { get; }
		string Location { get; }
		bool FileExists { get; }
		bool ReadOnly { get; }
		FileAttributes? Attributes { get; }
		long? FileSize { get; }
		DateTime? LastWrite { get; }
		string SizeDescription { get; }
		string AttributesDescription { get; }

		bool HasCHanged();
		bool IsCurrent(string strPathCompare);
	}
}
