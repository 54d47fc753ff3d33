using System;
using WelmeLio.Core.IO.FileSystem.Structure;
using WelmeLio.Core.IO.FileSystem.Events;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    /// <summary>
    /// Provides a logical interface to physical devices that will create
    /// the file record structure.
    /// </summary>
    public abstract class Device
    {
        #region Structures and Enums
        /// <summary>
        /// Describes a device's storage media types.
        /// </summary>
        public enum Storage
        {
            /// <summary>
            /// Online media, for example, local drives, are available without
            /// a delay to load the files needed for a directory.
            /// </summary>
            Online,

            /// <summary>
            /// Near-Line media, for example, a CD-ROM Jukebox, requires
            /// more time than <see cref="Online"/> devices may requires a user interaction before
            /// a directory can be created.
            /// </summary>
            NearLine,

            /// <summary>
            /// Offline media such as the Internet, tape formats, and so on, where
            /// the user may have to wait for some time, perhaps even require some
            /// user interaction to complete the refresh.
            /// </summary>
            Offline
        }

        /// <summary>
        /// Describes the type of device capabilities available for the device implementation.
        /// </summary>
        public enum DeviceCaps
        {
            /// <summary>
            /// Indicates the ability to add new files to directories.
            /// </summary>
            Add = 0x01,

            /// <summary>
            /// Indicates the ability to create new directories.
            /// </summary>
            CreateDir = 0x02,

            /// <summary>
            /// Indicates the ability to rename files and directories.
            /// </summary>
            Rename = 0x04,

            /// <summary>
            /// Indicates the ability to update the meta-data for a file.
            /// </summary>
            Update = 0x08,

            /// <summary>
            /// Indicates the ability to delete files and directory structures.
            /// </summary>
            Delete = 0x10,

            /// <summary>
            /// Indicates the ability to move files and directories.
            /// </summary>
            Move = 0x20,

            /// <summary>
            /// Indicates the ability to copy files and directories.
            /// </summary>
            Copy = 0x40
        }
        #endregion Structures and Enums

        #region Events
        public event EventHandler CommandExecuting;
        public event FileChangeEvent FileChange;
        #endregion Events

        #region Member Variables
        private readonly DirectoryRecord _dirRoot;
        private String _strTitle;
        private readonly FilterAcceptReject _farFilter;
        #endregion Member Variables

        #region Constructor(s)
        /// <summary>
        /// Initializes a new offline device.
        /// </summary>
        protected Device() : this(null)
        {
        }

        /// <summary>
        /// Initializez a new device starting at the specified root path.
        /// </summary>
        /// <param name="strRootPath">The root path of the device.</param>
        protected Device(String strRootPath)
        {
            // The root record exists even for offline devices, whose root name stays empty.
            _dirRoot = new DirectoryRecord(this);
            _farFilter = new FilterAcceptReject();
            if (!String.IsNullOrEmpty(strRootPath))
            {
                // Trailing separators are trimmed so that child paths built as root, separator and
                // name get just one separator; for example "C:\data\" becomes "C:\data".
                // A bare separator or a drive root such as "C:\" keeps its separator.
                String strTrimmed = strRootPath.TrimEnd(DirectoryRecord.PathSeparators);
                if (strTrimmed.Length > 0 && !strTrimmed.EndsWith(":"))
                {
                    strRootPath = strTrimmed;
                }
                // A named root is marked as needing a refresh, so its children are loaded the
                // first time they are needed.
                _dirRoot.NeedsRefresh(true);
                _dirRoot._Name = strRootPath;
            }
        }
        #endregion Constructor(s)

        #region Properties
        /// <summary>
        /// A <see cref="FilterAcceptReject"/> object that configures
        /// which files are shown by the device in the file record structure.
        /// </summary>
        public FilterAcceptReject Filter
        {
            get
            {
                return (_farFilter);
            }
        }

        public String RootPath
        {
            get
            {
                return (_dirRoot._Name);
            }
        }

        public virtual String Title
        {
            get
            {
                return (_strTitle);
            }
            set
            {
                _strTitle = value;
            }
        }

        public DirectoryRecord Root
        {
            get
            {
                return (_dirRoot);
            }
        }

        /// The recommended storage type for the device.
        public virtual Storage StorageType
        {
            get
            {
                return (Storage.Offline);
            }
        }
        #endregion Properties

        #region Public Interface
        /// <summary>
        /// Performs a capabilities test on the device.  The specific
        /// capabilities to test is provided.
        /// </summary>
        /// <param name="dcTest">The <see cref="DeviceCaps"/> type of Caps test to perform.</param>
        /// <returns>Returns true if the device supports the test caps.</returns>
        public virtual bool DeviceTestCaps(DeviceCaps dcTest)
        {
            return (false);
        }

        /// <summary>
        /// Performs custom clean-up when the device is being closed (view is exiting).
        /// </summary>
        public virtual void DeviceClose()
        {
        }
        #endregion Public Interface

        #region Protected Event Interface
        /// <summary>
        /// Raises a file change event for copy, delete, move, and rename events.
        /// </summary>
        /// <param name="actChange">The action that raised the event.</param>
        /// <param name="fileChanged">The <see cref="FileRecord"/> that was changed.</param>
        protected internal virtual void OnFileChange(FileChangeArgs.Action actChange, FileRecord fileChanged)
        {
            if (FileChange != null)
            {
                FileChange(this, new FileChangeArgs(actChange, fileChanged));
            }
        }

        /// <summary>
        /// Raises a file change event for copy, delete, move, and rename events.
        /// </summary>
        /// <param name="actChange">The action that raised the event.</param>
        /// <param name="strName">The new name of the provided object.</param>
        /// <param name="fileChanged">The <see cref="FileRecord"/> that was changed.</param>
        protected internal virtual void OnFileChange(FileChangeArgs.Action actChange, String strName, FileRecord fileChanged)
        {
            if (FileChange != null)
            {
                FileChange(this, new FileChangeArgs(actChange, strName, fileChanged));
            }
        }

        /// <summary>
        /// Used to indicate that a command has been launched.
        /// </summary>
        protected internal virtual void OnCommandExecuting()
        {
            if (CommandExecuting != null)
            {
                CommandExecuting(this, EventArgs.Empty);
            }
        }
        #endregion Protected Event Handling and Access

        #region Internal Interface
        internal void PhysicalRefresh(DirectoryRecord dirRefresh)
        {
            try
            {
                // While the refresh runs, RefreshPending is set and NeedsRefresh is cleared.
                dirRefresh._SetFlags(FileRecord.StateFlags.RefreshPending);
                dirRefresh._ResetFlags(FileRecord.StateFlags.NeedsRefresh);
                // Every existing child is unmarked first; the records that the refresh adds are
                // marked, and any child still unmarked afterwards is removed.
                dirRefresh.Files._SetAllFlags(FileRecord.StateFlags.SyncMark, false);
                // A root with no name, such as an offline one, skips the device read but still
                // goes through the sweep.
                if (!String.IsNullOrEmpty(dirRefresh.Name))
                {
                    OnPhysicalRefresh(dirRefresh);
                }
                dirRefresh.Files._RemoveAllFlagged(FileRecord.StateFlags.SyncMark, false);
            }
            catch (Exception)
            {
                // On failure the marks are cleared and nothing is removed, so the old children
                // stay as they were.
                dirRefresh.Files._ResetAllFlags(FileRecord.StateFlags.SyncMark, false);
                throw;
            }
            finally
            {
                // Both flags are cleared whether or not the refresh succeeded.
                dirRefresh._ResetFlags(FileRecord.StateFlags.IWriteToFileRecord | FileRecord.StateFlags.RefreshPending);
            }
        }

        /// <summary>
        /// The implementation for physical file refresh.
        /// </summary>
        /// <param name="dirRefresh">The <see cref="FileRecord"/> to refresh.</param>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalRefresh(DirectoryRecord dirRefresh)
        {
        }

        internal void PhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd)
        {
            // The device runs first, so if it throws, the parent's collection is left unchanged.
            OnPhysicalAdd(dirParent, fileAdd);
            dirParent.Files._Add(fileAdd);
        }

        protected virtual void OnPhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd)
        {
        }

        internal DirectoryRecord PhysicalCreateDirectory(DirectoryRecord dirParent, String strName)
        {
            // A failure on the device leaves the record tree without the new directory.
            OnPhysicalCreateDirectory(dirParent, strName);
            return(dirParent.Files._AddDir(strName));
        }

        /// <summary>
        /// The implementation for physical directory creation.
        /// </summary>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalCreateDirectory(DirectoryRecord dirParent, String strName)
        {
        }

        internal void PhysicalRename(FileRecord fileRename, String strNewName)
        {
            try
            {
                // The parent is read before the device call so that the records are updated in the
                // same parent.
                var dirParent = fileRename.Parent;
                fileRename._SetFlags(FileRecord.StateFlags.RenamePending);
                OnPhysicalRename(fileRename, strNewName);
                if (dirParent != null)
                {
                    // The record's name changes only after the device rename succeeds; a root with
                    // no parent is renamed on the device alone.
                    dirParent.Files._Rename(fileRename, strNewName);
                }
            }
            finally
            {
                fileRename._ResetFlags(FileRecord.StateFlags.RenamePending);
            }
        }

        /// <summary>
        /// The implementation for physical file rename.
        /// </summary>
        /// <param name="fileRename">The <see cref="FileRecord"/> to rename.</param>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalRename(FileRecord fileRename, String strNewName)
        {
        }

        internal void PhysicalUpdate(FileRecord fileUpdate)
        {
            OnPhysicalUpdate(fileUpdate);
        }

        /// <summary>
        /// The implementation for physical file update.
        /// </summary>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalUpdate(FileRecord fileUpdate)
        {
        }

        internal void PhysicalDelete(FileRecord fileDelete)
        {
            try
            {
                var dirParent = fileDelete.Parent;
                fileDelete._SetFlags(FileRecord.StateFlags.DeletePending);
                // If the device delete throws, the record stays in its parent and only the pending
                // flag is cleared.
                OnPhysicalDelete(fileDelete);
                if (dirParent != null)
                {
                    dirParent.Files._Remove(fileDelete);
                }
            }
            finally
            {
                fileDelete._ResetFlags(FileRecord.StateFlags.DeletePending);
            }
        }

        /// <summary>
        /// The implementation for physical file deletion.
        /// </summary>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalDelete(FileRecord fileDelete)
        {
        }

        internal void PhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, String strNewName)
        {
            try
            {
                // The old parent is read before the device call, since the record is moved between
                // collections afterwards.
                var dirPrevParent = fileMove.Parent;

                // Configure the source FileRecord.
                fileMove._SetFlags(FileRecord.StateFlags.MovePending);

                // Perform implementation specific moving.
                OnPhysicalMove(fileMove, dirDest, strNewName);

                // Update the FileRecord Structure.
                if (dirPrevParent != null)
                {
                    // The record is taken out of the old parent before it is renamed, so the old
                    // collection still finds it under the old name.
                    dirPrevParent.Files._Unlink(fileMove);
                }
                if (!String.IsNullOrEmpty(strNewName))
                {
                    // An empty or null name keeps the current name, as on the device.
                    fileMove.Name = strNewName;
                }
                dirDest.Files._Add(fileMove);
            }
            finally
            {
                // Reset the state of the FileRecord.
                fileMove._ResetFlags(FileRecord.StateFlags.MovePending);
            }
        }

        /// <summary>
        /// The implementation for physical file move.
        /// </summary>
        /// <param name="fileMove">The <see cref="FileRecord"/> to move.</param>
        /// <param name="dirDest">The <see cref="DirectoryRecord"/> to move the file into.</param>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalMove(FileRecord fileMove, DirectoryRecord dirDest, String strNewName)
        {
        }

        internal void PhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, String strNewName)
        {
            try
            {
                fileCopy._SetFlags(FileRecord.StateFlags.CopyPending);

                // Perform implementation specific copying.
                OnPhysicalCopy(fileCopy, dirDest, strNewName);

                // Update the FileRecord structure.
                FileRecord fileDest = (FileRecord)fileCopy.Clone();
                if (!String.IsNullOrEmpty(strNewName))
                {
                    fileDest.Name = strNewName;
                }
                dirDest.Files._Add(fileDest);
            }
            finally
            {
                // Reset the state of the FileRecord.
                fileCopy._ResetFlags(FileRecord.StateFlags.CopyPending);
            }
        }

        /// <summary>
        /// The implementation for physical file copy.
        /// </summary>
        /// <remarks>It is up to the protected implementation to call <see cref="AddFileToCollection(FileRecordCollection, FileRecord)"/>
        /// to add records to the refresh collection.</remarks>
        protected virtual void OnPhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest, String strNewName)
        {
        }
        #endregion Internal Interface

        #region Private Interface
        /// <summary>
        /// Adds the physical file to the logical collection of files.
        /// </summary>
        /// <param name="fcTarget">The <see cref="FileRecordCollection"/> to add the file to.</param>
        /// <param name="fileAdd">The new <see cref="FileRecord"/> to add virtually.</param>
        /// <returns>True if the file addition is successful.</returns>
        protected bool AddFileToCollection(FileRecordCollection fcTarget, FileRecord fileAdd)
        {
            // Passes on the collection's own result, which is false when the add fails.
            return (fcTarget._Add(fileAdd));
        }
        #endregion Private Interface
    }
}
