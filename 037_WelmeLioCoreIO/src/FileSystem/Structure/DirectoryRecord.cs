/*
 * Models a directory node in an in-memory record tree whose children live in a
 * FileRecordCollection and are loaded lazily. Each constructor flags the node NeedsRefresh. The
 * Files getter and the enumeration methods call CheckState, which asks the root to run
 * PhysicalRefresh before children are read, but only when the tree hangs under a DirectoryRoot
 * that has storage. Path lookups, subdirectory creation and renames either go through the root's
 * storage calls or, with no root or no storage, touch the collection alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.DeviceFilter;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    public class DirectoryRecord : FileRecord
    {
        #region Constructors
        public DirectoryRecord() : base(null)
        {
            _fcChildren = new FileRecordCollection(this);
            InitialiseState();
        }

        protected internal DirectoryRecord(DirectoryRecord dirParent) : base(dirParent)
        {
            _fcChildren = new FileRecordCollection(this);
            InitialiseState();
        }

        protected internal DirectoryRecord(DirectoryRecord dirParent, string strName) : base(dirParent)
        {
            _fcChildren = new FileRecordCollection(this);
            _Name = strName;
            InitialiseState();
        }

        /// <summary>
        /// Copies name, size, times and attributes from fileCopy. The children collection starts
        /// empty, so a copied directory carries none of the source's children.
        /// </summary>
        protected internal DirectoryRecord(DirectoryRecord dirParent, FileRecord fileCopy) : base(dirParent, fileCopy)
        {
            _fcChildren = new FileRecordCollection(this);
            InitialiseState();
        }
        #endregion

        #region Public Methods
        public override object Clone()
        {
            // The clone has no parent and no children, and like any new directory it starts
            // flagged NeedsRefresh.
            return new DirectoryRecord(null, this);
        }
        #endregion

        #region Properties
        public FileRecordCollection Files
        {
            get
            {
                // Reading Files may run a physical refresh first, so callers see the storage's
                // current children.
                CheckState();
                return _fcChildren; ;
            }
        }

        public override FileAttributes Attributes
        {
            get
            {
                return base.Attributes;
            }
            set
            {
                // Directory is ORed into every value, so the flag cannot be cleared through this
                // setter.
                base.Attributes = value | FileAttributes.Directory;
            }
        }
        #endregion

        #region Public Methods
        public DirectoryRecord CreateSubSirectory(string strName)
        {
            DirectoryRoot dirRoot = Root;
            CheckState();

            // With no root or no storage, the child is added through the collection alone.
            // Otherwise the root calls storage before adding, so a storage failure leaves the
            // collection untouched.
            if (dirRoot == null || !dirRoot.HasStorage)
            {
                // Nothing to interface with
                return _fcChildren._AddDir(strName);
            }

            return dirRoot.PhysicalCreateDirectory(this, strName);
        }

        public override void Rename(string strTo)
        {
            if (IsRoot())
            {
                throw new InvalidOperationException(
                   "The root directory cannot be renamed.");
            }

            // Separators are trimmed from both ends, so "/docs/" becomes "docs".
            base.Rename(strTo.Trim(PathSeparators));
        }

        public FileRecord FromPath(string strPath)
        {
            FileRecord fileRet = null;
            DirectoryRecord dirCurrent = this;

            // Empty segments from leading, trailing or doubled separators are skipped, so
            // "a//b/c.txt" visits "a", "b" and "c.txt". Each Files access may refresh that
            // directory first.
            foreach (string strBit in strPath.Split(PathSeparators))
            {
                if (strBit.Length > 0)
                {
                    fileRet = dirCurrent.Files[strBit];
                    dirCurrent = fileRet as DirectoryRecord;
                    // When a segment resolves to something that is not a directory, the walk stops
                    // and that record is returned even if segments remain. An empty path returns
                    // null.
                    if (dirCurrent == null) break;
                }
            }

            return fileRet;
        }

        public void Refresh(bool bForce)
        {
            // Forcing only sets NeedsRefresh. CheckState still skips the refresh while
            // RefreshPending is set.
            if (bForce)
                _SetFlags(Constant.StateFlags.NeedsRefresh);

            CheckState();
        }

        public void NeedsRefresh(bool bRecurse)
        {
            _SetFlags(Constant.StateFlags.NeedsRefresh);

            // The collection is asked to flag the children, and the recursion flag is passed on to
            // it.
            if (bRecurse)
                _fcChildren._SetAllFlags(Constant.StateFlags.NeedsRefresh,
                    bRecurse);
        }

        /// <summary>
        /// Get only files in the directory. Use this kind of call :
        /// <para>
        /// foreach (FileRecord frFile in dirRecord.GetFiles()) 
        /// {}
        /// </para>
        /// </summary>
        /// <returns>An enumerator of FileRecords</returns>
        public IEnumerable<FileRecord> GetFiles()
        {
            // CheckState runs when GetFiles is called, but the query is filtered lazily during
            // enumeration.
            CheckState();
            return from fileCheck in _fcChildren
                   where !fileCheck.IsDirectory()
                   select fileCheck;
        }

        /// <summary>
        /// Get only sub directories in the directory. Use this kind of call :
        /// <para>
        /// foreach (DirectoryRecord dirRecord in DirectoryRoot.GetDirectories()) 
        /// {}
        /// </para>
        /// </summary>
        /// <returns>An enumerator of DirectoryRecords</returns>
        public IEnumerable<DirectoryRecord> GetDirectories()
        {
            // Because this is an iterator, CheckState runs only when enumeration starts, not when
            // GetDirectories is called.
            CheckState();
            foreach (FileRecord frRet in _fcChildren)
                if (frRet.IsDirectory())
                    yield return frRet as DirectoryRecord;
        }

        public IEnumerable<FileRecord> GetFiles(FilterAcceptReject farFilter,
            bool bIncludeDirs)
        {
            CheckState();
            // The non-short-circuit | keeps directories only when bIncludeDirs is true. Each
            // candidate must also pass farFilter.TestFile.
            foreach (FileRecord frRet in _fcChildren)
                if (!frRet.IsDirectory() | bIncludeDirs)
                    if (farFilter.TestFile(frRet))
                        yield return frRet;
        }

        public bool IsRoot()
        {
            // True when this directory's parent is a DirectoryRoot, not when this record is itself
            // the root.
            return _Parent as DirectoryRoot != null;
        }

        internal FileRecordCollection _Children
        {
            get { return _fcChildren; }
        }

        #endregion

        #region Private Methods
        private void InitialiseState()
        {
            Attributes |= FileAttributes.Directory;
            // Starting in NeedsRefresh makes the first read of the children load them from
            // storage, if there is any.
            _SetFlags(Constant.StateFlags.NeedsRefresh);
        }

        private void CheckState()
        {
            // The mask keeps both bits and compares the result with NeedsRefresh alone. A
            // directory already inside PhysicalRefresh is therefore not refreshed again:
            // NeedsRefresh|RefreshPending masks to both bits and fails the test.
            if ((_State & (Constant.StateFlags.RefreshPending
                            | Constant.StateFlags.NeedsRefresh))
                    == StateFlags.NeedsRefresh)
            {
                DirectoryRoot dirRoot = Root;
                if (dirRoot != null && dirRoot.HasStorage) dirRoot.PhysicalRefresh(this);
            }
        }
        #endregion

        /// <summary>
        /// Used to split paths and trim names. On platforms where both separators are '/', the
        /// array holds it twice.
        /// </summary>
        public static char[] PathSeparators = new char[] {
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar };

        private readonly FileRecordCollection _fcChildren;
    }
}
