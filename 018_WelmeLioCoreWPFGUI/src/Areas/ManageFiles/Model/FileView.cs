/*
 * A named file entry with an optional owning FileViewList. Rename, delete and duplicate are handed
 * to that owner, and an unowned item can only change its stored name. Exists checks the stored
 * name directly against the disk. File.Exists resolves a bare name against the current working
 * directory, not against any folder of the owner.
 */
using System;
using System.IO;
using System.Windows.Threading;

using WelmeLio.Core.Common;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.MVVM.ViewModelList.Events;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.Model
{
	public class FileView
		: NotificationObject, IComparable<FileView>
	{
		private FileViewList _fileViewList;
		private string _strFileName;

		public FileView(string strFileName)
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
			// When the item is owned, assigning FileName runs the owner's rename.
			set { Rename(value); }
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

		public bool Exists()
		{
			return File.Exists(_strFileName);
		}

		public int CompareTo(FileView other)
		{
			// Ordinal comparison that ignores case.
			return string.Compare(_strFileName, other._strFileName, StringComparison.OrdinalIgnoreCase);
		}


		public override string ToString()
		{
			return _strFileName;
		}

		internal void UpdateOwner(FileViewList fileViewList)
		{
			_fileViewList = fileViewList;
		}

		internal void UpdateFileName(string strNewName)
		{
			SetAndNotify(ref _strFileName, strNewName, nameof(FileName));
		}
	}
}
