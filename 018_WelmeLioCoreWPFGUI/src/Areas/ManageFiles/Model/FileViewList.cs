/*
 * Keeps a sorted, observable list of the names of files in RootDirectory that match one extension,
 * with the extension left off each name. Rename, delete and copy act on disk before the list is
 * updated to match. Changing the directory or extension calls MarkForRefresh, and RefreshContent
 * rebuilds the list from a directory scan. Items get this list as their owner when added and lose
 * it when removed.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.List.Sorted;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.IO.Extentions;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.Model
{
    public class FileViewList : ObservableSortedNotify<FileView>
    {
        private string _strRootDirectory;
        /// <summary>
        /// Values set through FileFilter are stored with no dot or wildcard, for example "txt". The
        /// initial "*" makes the scan pattern "*.*".
        /// </summary>
        private string _strExtensionFilter = "*";


        public FileViewList()
        {
        }

        public string RootDirectory
        {
            get { return _strRootDirectory; }
            set
            {
                // Compares without regard to case, so a change only in letter case does not
                // refresh.
                if (string.Equals(_strRootDirectory, value, StringComparison.OrdinalIgnoreCase) == false)
                {
                    _strRootDirectory = value;
                    MarkForRefresh();
                }
            }
        }

        public string FileFilter
        {
            get { return _strExtensionFilter; }
            set
            {
                // For example, ".txt" and "*.txt" both become "txt", and "*" becomes empty.
                var strFileFilter = CleanExtension(value);
                if (string.Equals(_strExtensionFilter, strFileFilter, StringComparison.OrdinalIgnoreCase) == false)
                {
                    _strExtensionFilter = strFileFilter;
                    MarkForRefresh();
                }
            }
        }

        /// <summary>
        /// For example, root C:\Data, name "report" and filter "txt" give C:\Data\report.txt. The
        /// name first passes through CleanFileName, and an empty filter adds no dot.
        /// </summary>
        public string MakeFullFilePath(string strFileName)
        {
            StringBuilder stb = new StringBuilder(_strRootDirectory);
            stb.Append(Path.DirectorySeparatorChar);
            stb.Append(strFileName.CleanFileName(string.Empty));
            if (string.IsNullOrEmpty(_strExtensionFilter) == false)
            {
                stb.Append(".");
                stb.Append(_strExtensionFilter);
            }
            return stb.ToString();
        }

        protected override void RefreshContent()
        {
            // Returns before Clear, so with no directory the existing items stay.
            if (string.IsNullOrEmpty(_strRootDirectory))
            {
                return;
            }

            DirectoryIterator diIterator = new DirectoryIterator();
            Clear();
            foreach (DirectoryIterator.Iteration objIt in diIterator.Execute(_strRootDirectory, DirectoryIterator.FileType.File, MakeFileFilter(), false))
            {
                Add(new FileView(Path.GetFileNameWithoutExtension(objIt.Name)));
            }
        }

        /// <summary>
        /// Sets or clears the item's owner before the base class handles the change.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Added:
                {
                    this[intIndex].UpdateOwner(this);
                    break;
                }
                case CollectionChangeAction.Removed:
                {
                    this[intIndex].UpdateOwner(null);
                    break;
                }
            }

            base.OnCollectionChanged(changeAction, intIndex);
        }

        /// <summary>
        /// The move on disk comes first. If File.Move throws, for example because the target
        /// exists, the item keeps its old name.
        /// </summary>
        internal void RenameFile(FileView tItem, string strNewName)
        {
            string strOldPath = MakeFullFilePath(tItem.FileName);
            string strNewPath = MakeFullFilePath(strNewName);
            File.Move(strOldPath, strNewPath);
            tItem.UpdateFileName(strNewName);
        }

        /// <summary>
        /// The file is deleted before the item is removed, so a failed delete leaves the list as it
        /// was.
        /// </summary>
        internal void DeleteFile(FileView tItem)
        {
            File.Delete(MakeFullFilePath(tItem.FileName));
            Remove(tItem);
        }

        internal void DuplicateFile(FileView tItem)
        {
            var strOldPath = MakeFullFilePath(tItem.FileName);
            var strNewPath = _strRootDirectory.GetNextAvailableFileName(strOldPath);
            File.Copy(strOldPath, strNewPath);
            Add(new FileView(Path.GetFileNameWithoutExtension(strNewPath)));
        }

        private string CleanExtension(string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return string.Empty;
            }

            // Strips every character that is not a letter, digit or underscore, so dots, asterisks
            // and spaces are dropped.
            return Regex.Replace(strName, "\\W*", string.Empty);
        }

        private string MakeFileFilter()
        {
            // An empty filter gives "*.".
            return "*." + _strExtensionFilter;
        }
    }
}
