/*
 * Forms the top of a record tree and is the bridge between in-memory records and an optional
 * IDeviceStorage back end. Each Physical* method returns at once when no storage is set. Otherwise
 * it flags the record as pending, lets storage act first and only then updates the parent's
 * FileRecordCollection, clearing the pending flag in a finally block. A storage exception
 * therefore leaves the in-memory tree unchanged. Records reach these methods through their Root
 * property, and the On* methods raise the FileChange and CommandExecuting events for listeners.
 */
using System;
using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.DeviceFilter;
using WelmeLio.Core.IO.FileSystem.Events;
using WelmeLio.Core.IO.FileSystem.Interface;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    public abstract class DirectoryRoot : DirectoryRecord
    {
        #region Events
        public event EventHandler CommandExecuting;

        public event FileChangeEvent FileChange;
        #endregion

        #region Constructors
        public DirectoryRoot(string strRootPath)
            : this(strRootPath, null)
        {
        }

        public DirectoryRoot(string strRootPath,
            IDeviceStorage deviceStorage) :
            base(null, TrimRootPath(strRootPath))
        {
            _deviceStorage = deviceStorage;
            _farFilter = new FilterAcceptReject();

            // A non-empty path flags the root and its children for refresh, so the first access
            // loads them from storage.
            if (!String.IsNullOrEmpty(strRootPath))
                base.NeedsRefresh(true);
        }

        // A bare separator or a drive root such as "C:\" keeps its separator.
        private static string TrimRootPath(string strRootPath)
        {
            // Trailing separators are removed, so "C:\data\" gives "C:\data". "C:\" trims to "C:",
            // which ends with ':', so "C:\" is kept. "/" trims to empty and is kept too, and a
            // null path stays null.
            string strTrimmed = strRootPath?.TrimEnd(PathSeparators);
            return String.IsNullOrEmpty(strTrimmed) || strTrimmed.EndsWith(":") ? strRootPath : strTrimmed;
        }
        #endregion

        #region Properties
        public bool HasStorage
        {
            get
            {
                // A root built without storage turns every Physical* call into a no-op and keeps
                // refreshes from running.
                return _deviceStorage != null;
            }
        }

        public FilterAcceptReject Filter
        {
            get
            {
                return _farFilter;
            }
        }

        public virtual string Title
        {
            get
            {
                return _strTitle;
            }
            set
            {
                _strTitle = value;
            }
        }
        #endregion

        #region Event Methods
        protected internal virtual void OnCommandExecuting()
        {
            // Raises CommandExecuting with empty arguments only when a handler is attached.
            if (CommandExecuting != null)
                CommandExecuting(this, EventArgs.Empty);
        }

        protected internal virtual void OnFileChange(
            FileChangeArgs.Action actChange,
            FileRecord fileChanged)
        {
            FileChange?.Invoke(this,
                new FileChangeArgs(actChange, fileChanged));
        }

        protected internal virtual void OnFileChange(
            FileChangeArgs.Action actChange,
            string strName, FileRecord fileChanged)
        {
            FileChange?.Invoke(this,
                new FileChangeArgs(actChange, strName, fileChanged));
        }
        #endregion

        #region Private Implemented Methods - Physical device refers to
        #region non standard device i.e. file, database, sql what ever
        internal void PhysicalRefresh(DirectoryRecord dirRefresh)
        {
            if (_deviceStorage == null) return;

            try
            {
                // RefreshPending is set and NeedsRefresh cleared before the storage call, so
                // reading Files inside that call does not start a nested refresh through
                // CheckState.
                dirRefresh._SetFlags(StateFlags.RefreshPending);
                dirRefresh._ResetFlags(StateFlags.NeedsRefresh);
                // Every child is marked with SyncMark. Children still marked after the storage
                // call are removed below, so the marks decide which entries survive.
                dirRefresh.Files._SetAllFlags(StateFlags.SyncMark, false);

                // A directory with an empty name, such as a root built from an empty path, skips
                // the storage call.
                if (!String.IsNullOrEmpty(dirRefresh.Name))
                    _deviceStorage.OnPhysicalRefresh(dirRefresh);

                // Finally remove any files not included in the refresh
                dirRefresh.Files._RemoveAllFlagged(StateFlags.SyncMark,
                    false);
            }
            catch (Exception)
            {
                // On failure the marks are cleared so no child is removed, and the exception is
                // rethrown.
                dirRefresh.Files._ResetAllFlags(StateFlags.SyncMark, false);
                throw;
            }
            finally
            {
                // Both flags are cleared even after a failure, so a failed refresh is not retried
                // until NeedsRefresh is set again.
                dirRefresh._ResetFlags(StateFlags.NeedsRefresh
                                        | StateFlags.RefreshPending);
            }
        }

        internal void PhysicalAdd(DirectoryRecord dirParent, FileRecord fileAdd)
        {
            if (_deviceStorage == null) return;
            // Storage is called before the in-memory add, so a storage exception leaves the
            // collection unchanged. Without storage nothing is added.
            _deviceStorage.OnPhysicalAdd(dirParent, fileAdd);
            dirParent.Files._Add(fileAdd);
        }

        internal DirectoryRecord PhysicalCreateDirectory(DirectoryRecord dirParent, string strName)
        {
            // Returns null without storage. CreateSubSirectory checks HasStorage before calling
            // here.
            if (_deviceStorage == null) return null;
            _deviceStorage.OnPhysicalCreateDirectory(dirParent, strName);
            return dirParent.Files._AddDir(strName);
        }

        internal void PhysicalRename(FileRecord fileRename, string strNewName)
        {
            if (_deviceStorage == null) return;

            try
            {
                DirectoryRecord dirParent = fileRename.Parent;

                // RenamePending marks the record for the length of the storage call and is cleared
                // in finally, even if storage throws.
                fileRename._SetFlags(StateFlags.RenamePending);
                _deviceStorage.OnPhysicalRename(fileRename, strNewName);
                if (dirParent != null)
                    dirParent.Files._Rename(fileRename, strNewName);
            }
            finally
            {
                fileRename._ResetFlags(StateFlags.RenamePending);
            }
        }

        internal void PhysicalUpdate(FileRecord fileUpdate)
        {
            if (_deviceStorage == null) return;

            _deviceStorage.OnPhysicalUpdate(fileUpdate);
        }

        internal void PhysicalDelete(FileRecord fileDelete)
        {
            if (_deviceStorage == null) return;

            try
            {
                DirectoryRecord dirParent = fileDelete.Parent;

                fileDelete._SetFlags(StateFlags.DeletePending);
                _deviceStorage.OnPhysicalDelete(fileDelete);
                if (dirParent != null)
                    dirParent.Files._Remove(fileDelete);
            }
            finally
            {
                fileDelete._ResetFlags(StateFlags.DeletePending);
            }
        }

        internal void PhysicalMove(FileRecord fileMove, DirectoryRecord dirDest,
            string strNewName)
        {
            if (_deviceStorage == null) return;

            try
            {
                DirectoryRecord dirParent = fileMove.Parent;

                fileMove._SetFlags(StateFlags.MovePending);
                _deviceStorage.OnPhysicalMove(fileMove, dirDest, strNewName);
                // The record is unlinked from its old parent, renamed only when a new name is
                // given, and then added to dirDest.
                if (dirParent != null)
                    dirParent.Files._Unlink(fileMove);
                if (!String.IsNullOrEmpty(strNewName))
                    fileMove.Name = strNewName;
                dirDest.Files._Add(fileMove);
            }
            finally
            {
                fileMove._ResetFlags(StateFlags.MovePending);
            }
        }

        internal void PhysicalCopy(FileRecord fileCopy, DirectoryRecord dirDest,
            string strNewName)
        {
            if (_deviceStorage == null) return;

            try
            {
                fileCopy._SetFlags(StateFlags.CopyPending);
                _deviceStorage.OnPhysicalCopy(fileCopy, dirDest, strNewName);
                // The clone is made only after storage succeeds. It has no parent, so setting Name
                // on it assigns the name directly, and a cloned directory has no children.
                FileRecord copy = (FileRecord)fileCopy.Clone();
                if (!String.IsNullOrEmpty(strNewName))
                    copy.Name = strNewName;

                dirDest.Files._Add(copy);
            }
            finally
            {
                fileCopy._ResetFlags(StateFlags.CopyPending);
            }
        }
        #endregion
        #endregion

        protected bool AddFileToCollection(FileRecordCollection fcTarget,
            FileRecord fileAdd)
        {
            // Lets derived roots add records straight to a collection through its internal add,
            // with no storage call, and returns the collection's result.
            return fcTarget._Add(fileAdd);
        }

        #region Fields
        private readonly IDeviceStorage _deviceStorage;
        private string _strTitle;
        private readonly FilterAcceptReject _farFilter;
        #endregion;
    }
}
