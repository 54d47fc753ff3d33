using System;
using System.IO;
using WelmeLio.Core.IO.FileSystem.Structure;

namespace WelmeLio.Core.IO.FileSystem
{
    /// <summary>
    /// A factory for DirectoryRecord Structure objects that refer
    /// to locally-connected directoryies on local drives or network drives.
    /// </summary>
    public class DirectoryLocal : Device
    {
        /// <summary>
        /// Initializes a new instance represeting the directory, <paramref name="strDirectory"/>.
        /// </summary>
        /// <param name="strDirectory">The complete path of a known directory.</param>
        public DirectoryLocal(string strDirectory) : base(strDirectory)
        {
        }

        /// <summary>
        /// Local Directories are Storage.Online.
        /// </summary>
        public override Storage StorageType
        {
            get
            {
                return (Storage.Online);
            }
        }

        /// <summary>
        /// Supports 'CreateDirectory', 'Rename', 'Update', 'Delete', and 'Move'.
        /// </summary>
        /// <param name="dcTest">The <see cref="DeviceCaps"/> type of Caps test to perform.</param>
        /// <returns>Returns true if the device supports the test caps.</returns>
        public override bool DeviceTestCaps(DeviceCaps dcTest)
        {
            // Copy and Add are not in this mask, so a test for only those bits returns false. A
            // combined mask returns true when any one of its bits is supported, not all of them.
            if ((dcTest & (DeviceCaps.CreateDir | DeviceCaps.Rename
                | DeviceCaps.Update | DeviceCaps.Delete | DeviceCaps.Move)) != 0)
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Performs the actual creation of the list of files and directories for a physical directory
        /// that exists within the file system (refresh operation).
        /// </summary>
        /// <param name="dirRefresh">The <see cref="DirectoryRecord"/> to refresh.</param>
        protected override void OnPhysicalRefresh(DirectoryRecord dirRefresh)
        {
            // A directory that no longer exists adds nothing, so the caller's sweep of unmarked
            // records then removes every child of it.
            String strFullName = dirRefresh.FullName;
            if (System.IO.Directory.Exists(strFullName))
            {
                System.IO.DirectoryInfo diRoot = new System.IO.DirectoryInfo(strFullName);
                // Files are added before subdirectories; both go into the same Files collection,
                // which is the one the caller sweeps after this returns.
                foreach (System.IO.FileInfo fileNext in diRoot.GetFiles())
                {
                    dirRefresh.Files._Add(ConvertFile(fileNext));
                }
                foreach (System.IO.DirectoryInfo dirNext in diRoot.GetDirectories())
                {
                    dirRefresh.Files._Add(ConvertDirectory(dirNext));
                }
            }
        }

        /// <summary>
        /// Performs the actual creation of a physical directory in the file system.
        /// </summary>
        /// <param name="dirParent">The parent <see cref="DirectoryRecord"/> of the new directory.</param>
        /// <param name="strName">The name of the new directory.</param>
        protected override void OnPhysicalCreateDirectory(DirectoryRecord dirParent, string strName)
        {
            String strFullName = dirParent.FullName;
            // The separator is joined by hand, so a parent name that already ends in a separator
            // yields a doubled one; the device constructor trims the root for this reason.
            System.IO.Directory.CreateDirectory(strFullName + System.IO.Path.DirectorySeparatorChar + strName);
        }

        /// <summary>
        /// Performs the actual renaming of a physical file or directory.
        /// </summary>
        /// <param name="fileRename">The <see cref="FileRecord"/> to rename.</param>
        /// <param name="strNewName">The new name for this file record.</param>
        protected override void OnPhysicalRename(FileRecord fileRename, string strNewName)
        {
            // Directories and files need different Move calls; File.Move throws if the target
            // already exists.
            if (fileRename.IsDirectory())
            {
                String strFullName = fileRename.FullName;
                String strParent = fileRename.Parent.FullName;
                // Only the last path segment changes, since the new path is built from the
                // parent's full name and the new name.
                System.IO.Directory.Move(strFullName, strParent + System.IO.Path.DirectorySeparatorChar + strNewName);
            }
            else
            {
                String strFullName = fileRename.FullName;
                String strParent = fileRename.Parent.FullName;
                System.IO.File.Move(strFullName, strParent + System.IO.Path.DirectorySeparatorChar + strNewName);
            }
        }

        /// <summary>
        /// Suppirts the updating of the local file's time stamps.
        /// </summary>
        /// <param name="fileUpdate">The <see cref="FileRecord"/> to update.</param>
        protected override void OnPhysicalUpdate(FileRecord fileUpdate)
        {
            if (fileUpdate.IsDirectory())
            {
                // Attributes are written before the times, so a read-only attribute in the record
                // is already set when the times are written.
                System.IO.DirectoryInfo diUpdate = new System.IO.DirectoryInfo(fileUpdate.FullName);
                diUpdate.Attributes = fileUpdate.Attributes;
                diUpdate.LastAccessTime = fileUpdate.LastAccessTime;
                diUpdate.CreationTime = fileUpdate.CreationTime;
                diUpdate.LastWriteTime = fileUpdate.LastWriteTime;
            }
            else
            {
                // The record's values overwrite the file's metadata as they stand; the record is
                // the source here, not the disk.
                System.IO.FileInfo fiUpdate = new System.IO.FileInfo(fileUpdate.FullName);
                fiUpdate.Attributes = fileUpdate.Attributes & ~System.IO.FileAttributes.ReadOnly;
                fiUpdate.LastAccessTime = fileUpdate.LastAccessTime;
                fiUpdate.CreationTime = fileUpdate.CreationTime;
                fiUpdate.LastWriteTime = fileUpdate.LastWriteTime;
                fiUpdate.Attributes = fileUpdate.Attributes;
            }
        }

        /// <summary>
        /// Deletes a local file or directory.
        /// </summary>
        /// <param name="fileDelete">The <see cref="FileRecord"/> to delete.</param>
        protected override void OnPhysicalDelete(FileRecord fileDelete)
        {
            if (fileDelete.IsDirectory())
            {
                // The recursive flag deletes the whole tree; without it Directory.Delete throws on
                // a folder that is not empty.
                System.IO.Directory.Delete(fileDelete.FullName, true);
            }
            else
            {
                System.IO.File.Delete(fileDelete.FullName);
            }
        }

        /// <summary>
        /// Performs the actual move of a local file or directory.
        /// </summary>
        /// <param name="fileMove">The <see cref="FileRecord"/> to move.</param>
        /// <param name="dirDest">The new enclosing directory.</param>
        /// <param name="strNewName">The new name of this file record.</param>
        protected override void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, string strNewName)
        {
            String strSource = fileMove.FullName;
            String strDest;
            // An empty or null new name keeps the current name at the destination.
            if (String.IsNullOrEmpty(strNewName))
            {
                strDest = dirDest.FullName + System.IO.Path.DirectorySeparatorChar + fileMove.Name;
            }
            else
            {
                strDest = dirDest.FullName + System.IO.Path.DirectorySeparatorChar + strNewName;
            }

            // Perform the move.
            if (String.Compare(strSource, strDest, StringComparison.OrdinalIgnoreCase) != 0)    // Protects against trying to move the object back and forth.  I placed this here to allow opertions like moving something up a directory level.
            {
                // Directory.Move and File.Move both throw if the destination already exists.
                if (fileMove.IsDirectory())
                {
                    System.IO.Directory.Move(strSource, strDest);
                }
                else
                {
                    System.IO.File.Move(strSource, strDest);
                }
            }
        }

        /// <summary>
        /// Performs a copy between a local file or directory and a local directory with an optional new target name.
        /// </summary>
        /// <param name="fileCopy">The source <see cref="FileRecord"/>.</param>
        /// <param name="dirDest">The destination directory.</param>
        /// <param name="strNewName">An optional new name for the destination file or directory.</param>
        protected override void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, string strNewName)
        {
            String strSource = fileCopy.FullName;
            String strDest;
            // An empty or null new name keeps the source name at the destination.
            if (String.IsNullOrEmpty(strNewName))
            {
                strDest = dirDest.FullName + System.IO.Path.DirectorySeparatorChar + fileCopy.Name;
            }
            else
            {
                strDest = dirDest.FullName + System.IO.Path.DirectorySeparatorChar + strNewName;
            }

            // Perform the copy.
            if (String.Compare(strSource, strDest, StringComparison.OrdinalIgnoreCase) != 0)    // Protects against copying the object onto itself.
            {
                if (fileCopy.IsDirectory())
                {
                    // Directories are copied through the recursive helper, since the framework has
                    // no directory copy.
                    DirectoryCopy(strSource, strDest, true);
                }
                else
                {
                    // The overwrite flag is not passed, so File.Copy throws when the target file
                    // exists.
                    System.IO.File.Copy(strSource, strDest);
                }
            }
        }

        #region Utilities
        // System.IO.FileInfo to FileRecord
        private FileRecord ConvertFile(System.IO.FileInfo fsiConvert)
        {
            return (new FileRecord()
            {
                Name = fsiConvert.Name,
                Size = fsiConvert.Length,
                Attributes = fsiConvert.Attributes,
                LastAccessTime = fsiConvert.LastAccessTime,
                CreationTime = fsiConvert.CreationTime,
                LastWriteTime = fsiConvert.LastWriteTime
            });
        }

        // System.IO.DirectoryInfo to DirectoryRecord
        private DirectoryRecord ConvertDirectory(System.IO.DirectoryInfo fsiConvert)
        {
            // Directory records always carry size zero; nothing in this code sums their contents.
            return (new DirectoryRecord()
            {
                Name = fsiConvert.Name,
                Size = 0L,  // Directory size is not available.
                Attributes = fsiConvert.Attributes,
                LastAccessTime = fsiConvert.LastAccessTime,
                CreationTime = fsiConvert.CreationTime,
                LastWriteTime = fsiConvert.LastWriteTime
            });
        }

        // Do a recursive copy and merge of two directories.
        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the source directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            // The check is made before anything is created, so a missing source leaves the
            // destination untouched.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!System.IO.Directory.Exists(destDirName))
            {
                // An existing destination is reused, so this call merges into it rather than
                // replacing it.
                System.IO.Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            foreach (FileInfo fileNext in dir.GetFiles())
            {
                string strTemp = System.IO.Path.Combine(destDirName, fileNext.Name);
                // The false flag makes an existing file at the target throw; a merge stops at the
                // first name clash, and files copied before it stay in place.
                fileNext.CopyTo(strTemp, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dir.GetDirectories())
                {
                    string temppath = System.IO.Path.Combine(destDirName, subdir.Name);
                    // Each level passes copySubDirs on, so one true copies the full tree.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
        #endregion Utilities
    }
}
