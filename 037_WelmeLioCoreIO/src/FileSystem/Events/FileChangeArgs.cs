/*
 * Carries the data for a file change event: the action, the FileRecord involved, and a name that
 * is an empty string when not given.
 */
using WelmeLio.Core.IO.FileSystem.Structure;
using System;

namespace WelmeLio.Core.IO.FileSystem.Events
{
	public class FileChangeArgs : EventArgs
	{
		#region Member Variables

		readonly Action _actChange;
		readonly string _strName;
		readonly FileRecord _fileChanged;

		#endregion

		#region Construction

		public FileChangeArgs(Action actChange, FileRecord fileChanged)
			: this(actChange, string.Empty, fileChanged) { }
		public FileChangeArgs(Action actChange, string strName, FileRecord fileChanged)
		{
			_actChange = actChange;
			_fileChanged = fileChanged;
			_strName = strName;
		}

		#endregion

		#region Public Properties

		public Action Change { get { return _actChange; } }
		public FileRecord File { get { return _fileChanged; } }
		public string Name { get { return _strName; } }

		#endregion

		#region Types

		/// <summary>
		/// Inside this class, Action resolves to this nested enum rather than System.Action; the
		/// fields, constructors and Change property all use it.
		/// </summary>
		public enum Action
		{
			Added,
			Changeing,
			Changed,
			Deleting,
			Deleted
		}

		#endregion
	}
}
