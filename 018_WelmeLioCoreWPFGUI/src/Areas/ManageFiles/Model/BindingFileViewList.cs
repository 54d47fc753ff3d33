/*
 * Holds the files of one folder and one extension as BindingFileView items. Each item stores its
 * name without folder or extension, and MakeFullFilePath puts both back. RefreshContent rebuilds
 * the list by scanning the folder. Adding an item makes this list its owner, and removing it
 * clears the owner. Rename, delete and duplicate first run the file operation and change the list
 * only after it succeeds.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Threading;

using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.Model
{
	public class BindingFileViewList
		: BoundItemCollectionEdit<BindingFileView, ItemEdit<BindingFileView>>
	{
		private string _strRootDirectory;
		private string _strExtensionFilter = "*";

		/// <summary>
		/// Each model added to the collection is wrapped in an editable ItemEdit entry by this
		/// factory.
		/// </summary>
		public BindingFileViewList()
			: base((BindingFileView file) => { return new ItemEdit<BindingFileView>(file); })
		{
		}

		public string RootDirectory
		{
			get { return _strRootDirectory; }
			set
			{
				// The check ignores case. Neither setter rescans the folder, so a caller must call
				// RefreshContent after changing the folder or filter.
				if (!string.Equals(_strRootDirectory, value, StringComparison.OrdinalIgnoreCase))
				{
					_strRootDirectory = value;
				}
			}
		}

		public string FileFilter
		{
			get { return _strExtensionFilter; }
			set
			{
				// The filter is reduced to word characters; for example ".txt" and "*.txt" both
				// become "txt", and null or empty becomes an empty string.
				string strFilter = CleanExtension(value);
				if (!string.Equals(_strExtensionFilter, strFilter, StringComparison.OrdinalIgnoreCase))
				{
					_strExtensionFilter = strFilter;
				}
			}
		}

		/// <summary>
		/// Builds the path as folder, separator, cleaned name, then a dot and the filter. For
		/// example, folder "C:\data", name "a" and filter "txt" give "C:\data\a.txt". An empty
		/// filter adds no extension.
		/// </summary>
		public string MakeFullFilePath(string strFileName)
		{
			StringBuilder builder = new StringBuilder(_strRootDirectory);
			builder.Append(Path.DirectorySeparatorChar);
			builder.Append(strFileName.CleanFileName(string.Empty));
			if (!string.IsNullOrEmpty(_strExtensionFilter))
			{
				builder.Append(".");
				builder.Append(_strExtensionFilter);
			}

			return builder.ToString();
		}

		protected override void OnItemAdded(ItemEdit<BindingFileView> tModelView)
		{
			// The owner is set before the base handler runs, so anything reacting to the add
			// already sees an owned item.
			tModelView.Model.UpdateOwner(this);

			base.OnItemAdded(tModelView);
		}

		protected override void OnItemRemoving(ItemEdit<BindingFileView> tModelView)
		{
			tModelView.Model.UpdateOwner(null);

			base.OnItemRemoving(tModelView);
		}

		internal void RefreshContent()
		{
			// With no folder set, the method returns before Clear, so the current items stay.
			if (string.IsNullOrEmpty(_strRootDirectory))
				return;

			DirectoryIterator iterator = new DirectoryIterator();

			Clear();

			foreach (DirectoryIterator.Iteration iteration in iterator.Execute(_strRootDirectory, DirectoryIterator.FileType.File, MakeFileFilter(), false))
			{
				// Extensions are stripped on load because MakeFullFilePath appends the filter
				// again.
				Add(new BindingFileView(Path.GetFileNameWithoutExtension(iteration.Name)));
			}
		}

		internal void RenameFile(BindingFileView tItem, string strNewName)
		{
			string strSourceName = MakeFullFilePath(tItem.FileName);
			string strDestName = MakeFullFilePath(strNewName);

			// File.Move throws if the target exists or the source is missing, and in that case the
			// item keeps its old name.
			File.Move(strSourceName, strDestName);

			tItem.UpdateFileName(strNewName);
		}

		internal bool CanRenameFile(BindingFileView tItem, string strNewName)
		{
			string strDestName = MakeFullFilePath(strNewName);
			// Checks only that the target is free. Passing the item's current name gives false,
			// because that file exists.
			return (!File.Exists(strDestName));
		}

		internal void DeleteFile(BindingFileView tItem)
		{
			string strSourceName = MakeFullFilePath(tItem.FileName);
			File.Delete(strSourceName);

			// The item leaves the list only after File.Delete returns; if it throws, the entry
			// stays.
			Remove(tItem);
		}

		internal void DuplicateFile(BindingFileView tItem)
		{
			string strFileName = MakeFullFilePath(tItem.FileName);
			string strDestName = StringExtentions.GetNextAvailableFileName(_strRootDirectory, strFileName);

			File.Copy(strFileName, strDestName);

			// The copy's name comes from the helper; the extension is stripped and the new item is
			// added to this list.
			Add(new BindingFileView(Path.GetFileNameWithoutExtension(strDestName)));
		}

		private string CleanExtension(string strName)
		{
			if (string.IsNullOrEmpty(strName))
				return string.Empty;

			// \W* matches every run of non-word characters, and all of them are removed.
			return Regex.Replace(strName, @"\W*", string.Empty);
		}

		private string MakeFileFilter()
		{
			// For filter "txt" this gives the search pattern "*.txt".
			return ("*." + _strExtensionFilter);
		}
	}
}
