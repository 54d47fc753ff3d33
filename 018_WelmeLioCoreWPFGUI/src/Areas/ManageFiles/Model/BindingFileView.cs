/*
 * Represents one file in a managed folder by its bare name, plus an optional owning list. Rename,
 * delete and duplicate are passed to the owner, which does the disk work and keeps the list in
 * step. Without an owner, only renaming has an effect, and it changes just the stored name.
 */
using System;
using System.IO;
using System.Windows.Threading;

using WelmeLio.Core.Common;
using WelmeLio.Core.IO.Extentions;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.Model
{
	public class BindingFileView
		: NotificationObject, IComparable<BindingFileView>
	{
		private BindingFileViewList _fileViewList;
		private string _strFileName;

		public BindingFileView(string strFileName)
		{
			_strFileName = strFileName;
		}

		public string Name
		{
			get { return Path.GetFileNameWithoutExtension(_strFileName); }
		}

		public string FileName
		{
			get { return _strFileName; }
			// Assigning FileName is a rename, so when the item is owned, a binding edit moves the
			// file on disk.
			set { Rename(value); }
		}

		public string FullPath
		{
			get
			{
				// The stored name has no folder or extension, so only the owner can build a path;
				// an unowned item yields an empty string.
				if (_fileViewList != null)
					return _fileViewList.MakeFullFilePath(_strFileName);

				return string.Empty;
			}
		}

		public void Rename(string strNewName)
		{
			if (_fileViewList != null)
				_fileViewList.RenameFile(this, strNewName);
			else
				UpdateFileName(strNewName);
		}

		public void Delete()
		{
			if (_fileViewList != null)
				_fileViewList.DeleteFile(this);
		}

		public void MakeDuplicate()
		{
			if (_fileViewList != null)
				_fileViewList.DuplicateFile(this);
		}

		public int CompareTo(BindingFileView other)
		{
			// Ordinal, case-insensitive, so "Report" and "report" sort as equal.
			return string.Compare(_strFileName, other._strFileName, StringComparison.OrdinalIgnoreCase);
		}


		public override string ToString()
		{
			return _strFileName;
		}

		internal void UpdateOwner(BindingFileViewList fileViewList)
		{
			_fileViewList = fileViewList;
		}

		internal void UpdateFileName(string strNewName)
		{
			SetAndNotify(ref _strFileName, strNewName, nameof(FileName));
		}
	}
}
