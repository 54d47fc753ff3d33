/*
 * Holds one entry of the in-memory tree: a name, size, three timestamps, attributes, a parent link
 * and a StateFlags word that DirectoryRoot and DirectoryRecord use to track pending operations.
 * Rename, Delete, Move and Copy hand the work to the parent's FileRecordCollection when a parent
 * exists, and otherwise act on the detached record itself. Paths are built by walking Parent links
 * upward. Root follows the same chain and returns null when the top is not a DirectoryRoot.
 * Compare orders records by name and then, depending on depth, by size and timestamps.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using WelmeLio.Core.IO.FileSystem.Constant;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    public class FileRecord : IComparable, ICloneable
    {
        #region Constructors
        public FileRecord() { }

        protected FileRecord(DirectoryRecord dirParent)
        {
            _objParent = dirParent;
        }

        /// <summary>
        /// Copies data fields only. The parent comes from objParent and the state flags start
        /// cleared.
        /// </summary>
        protected FileRecord(DirectoryRecord objParent, FileRecord fileCopy)
            : this(objParent)
        {
            _strName = fileCopy._strName;
            _lnSize = fileCopy._lnSize;
            _dtCreationTime = fileCopy._dtCreationTime;
            _dtLastAccessTime = fileCopy._dtLastAccessTime;
            _dtLastWriteTime = fileCopy._dtLastWriteTime;
            _faAttributes = fileCopy._faAttributes;
        }
        #endregion

        #region Public Methods
        #region IComparable Members

        /// <summary>
        /// Uses the deepest comparison. obj must be a non-null FileRecord.
        /// </summary>
        public int CompareTo(object obj)
        {
            return
                Compare(this, (FileRecord)obj, CompareDeapth.Deep);
        }

        public static int Compare(FileRecord fileOne, FileRecord fileTwo, 
            CompareDeapth cdDeapth)
        {
            // Names compare case-insensitively using the current culture, and Quick stops there.
            // Deeper levels break ties by size, then last write time, and beyond Medium by last
            // access and creation time. For example, "A.txt" and "a.TXT" with sizes 10 and 20 give
            // 0 at Quick and a negative result at any deeper level.
            int iRet = String.Compare(fileOne._strName, fileTwo._strName,
                true);

            if (iRet == 0 && cdDeapth > CompareDeapth.Quick)
            {
                iRet = fileOne._lnSize.CompareTo(fileTwo._lnSize);
                if (iRet == 0)
                {
                    iRet = fileOne._dtLastWriteTime.CompareTo(
                                fileTwo._dtLastWriteTime);

                    if (iRet == 0 && cdDeapth > CompareDeapth.Medium)
                    {
                        iRet = fileOne._dtLastAccessTime.CompareTo(
                                    fileTwo._dtLastAccessTime);
                        if (iRet == 0)
                        {
                            iRet = fileOne._dtCreationTime.CompareTo(
                                        fileTwo._dtCreationTime);
                        }
                    }
                }
            }

            return iRet;
        }
        #endregion
        #endregion

        public virtual object Clone()
        {
            // The clone has no parent and cleared flags.
            return new FileRecord(null, this);
        }

        #region Properties
        public DirectoryRecord Parent
        {
            get
            {
                return _objParent;
            }
        }

        public DirectoryRoot Root
        {
            get
            {
                // A directory starts from itself and a file from its parent. The loop climbs to
                // the topmost ancestor, which is returned only if it is a DirectoryRoot, so a
                // detached tree yields null.
                DirectoryRecord dirCurrent = this as DirectoryRecord;
                if (dirCurrent == null) dirCurrent = _objParent;

                while (dirCurrent != null && dirCurrent._objParent != null)
                    dirCurrent = dirCurrent._objParent;

                return dirCurrent as DirectoryRoot;
            }
        }
        #endregion

        public string Name
        {
            get
            {
                return _strName;
            }
            set
            {
                // Setting Name goes through Rename, so the root check and the parent's collection
                // apply. Internal code sets the field through _Name instead.
                Rename(value);
            }
        }

        public string Extension
        {
            get
            {
                int iEnd = _strName.Length, iIndex = iEnd;
                // Scans backwards from the end. "a.tar.gz" gives ".gz" including the dot, and
                // "name." gives ".". "v1.0/readme" stops at the separator and gives the empty
                // string.
                while (--iIndex >= 0)
                {
                    char ch = _strName[iIndex];

                    if (ch == '.')
                    {
                        return _strName.Substring(iIndex, iEnd - iIndex);
                    }
                    else if (ch == Path.DirectorySeparatorChar
                        || ch == Path.AltDirectorySeparatorChar
                        || ch == Path.VolumeSeparatorChar)
                    {
                        break;
                    }
                }

                return String.Empty;
            }
        }

        #region Properties
        public string FullPath
        {
            get
            {
                return GetPath(true);
            }
        }

        public string InternalPath
        {
            get
            {
                return GetPath(false);
            }
        }

        public string FullName
        {
            get
            {
                return GetFullName(true, true);
            }
        }

        public string InternalName
        {
            get
            {
                return GetFullName(false, true);
            }
        }
        #endregion

        #region Properties
        public long Size
        {
            get
            {
                return _lnSize;
            }
            set
            {
                _lnSize = value;
            }
        }

        public DateTime CreationTime
        {
            get
            {
                return _dtCreationTime;
            }
            set
            {
                _dtCreationTime = value;
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                return _dtLastAccessTime;
            }
            set
            {
                _dtLastAccessTime = value;
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                return _dtLastWriteTime;
            }
            set
            {
                _dtLastWriteTime = value;
            }
        }

        public virtual FileAttributes Attributes
        {
            get
            {
                return _faAttributes;
            }
            set
            {
                _faAttributes = value;
            }
        }
        #endregion

        #region Public Methods
        public string GetPath(bool bIncludeRoot)
        {
            StringBuilder sbRet = new StringBuilder();

            AddRootPath(bIncludeRoot, sbRet);
            // The record's own name is not included, and a trailing separator is always added.
            // With bIncludeRoot true, a file under root R, then a, then b gets "R\a\b\" on
            // Windows.
            sbRet.Append(Path.DirectorySeparatorChar);

            return sbRet.ToString();
        }

        public string GetFullName(bool bIncludeRoot, bool bDirAsFile)
        {
            StringBuilder sbRet = new StringBuilder();

            AddRootPath(bIncludeRoot, sbRet);
            // The separator is added only after a non-empty prefix, so a parentless record yields
            // just its name. The file in the example above gives "R\a\b\c.txt".
            if (sbRet.Length > 0) sbRet.Append(Path.DirectorySeparatorChar);

            sbRet.Append(Name);
            // With bDirAsFile false, a directory name gets a trailing separator. FullName and
            // InternalName both pass true.
            if (this is DirectoryRecord && !bDirAsFile)
                sbRet.Append(Path.DirectorySeparatorChar);

            return sbRet.ToString();
        }

        public bool IsDirectory()
        {
            return this is DirectoryRecord;
        }

        public virtual void Rename(string strTo)
        {
            // Checked here as well as in DirectoryRecord.Rename, because that override tests only
            // IsRoot.
            if (this is DirectoryRoot)
            {
                throw new InvalidOperationException(
                   "The root directory cannot be renamed.");
            }

            // With a parent, the collection performs the rename. A detached record just takes the
            // new name.
            if (Parent != null)
                Parent.Files.Rename(this, strTo);
            else
                _strName = strTo;
        }

        public void Delete()
        {
            // A record with no parent is left untouched.
            if (Parent != null)
                Parent.Files.Delete(this);
        }

        public void Move(DirectoryRecord dirDest)
        {
            Move(dirDest, null);
        }

        public void Move(DirectoryRecord dirDest, string strNewName)
        {
            if (Parent != null)
            {
                Parent.Files.Move(this, dirDest, strNewName);
            }
            else
            {
                // A detached record is renamed first and then added to dirDest through its public
                // Add.
                if (!(String.IsNullOrEmpty(strNewName))) Name = strNewName;
                dirDest.Files.Add(this);
            }
        }

        public void Copy(DirectoryRecord dirDest)
        {
            Copy(dirDest, null);
        }

        public void Copy(DirectoryRecord dirDest, string strNewName)
        {
            if (Parent != null)
            {
                Parent.Files.Copy(this, dirDest, strNewName);
            }
            else
            {
                // A detached record is cloned, and the clone rather than this record is added to
                // dirDest.
                FileRecord copy = (FileRecord)Clone();
                if (!(String.IsNullOrEmpty(strNewName))) copy.Name = strNewName;
                dirDest.Files.Add(copy);
            }
        }
        #endregion

        #region Internal Properties
        internal string _Name
        {
            get
            {
                return _strName;
            }
            set
            {
                _strName = value;
            }
        }

        internal DirectoryRecord _Parent
        {
            get
            {
                return _objParent;
            }
            set
            {
                _objParent = value;
            }
        }

        internal StateFlags _State
        {
            get
            {
                return _sfState;
            }
            set
            {
                _sfState = value;
            }
        }
        #endregion

        #region Internal Methods
        internal void _SetFlags(StateFlags sfSet)
        {
            _sfState |= sfSet;
        }

        internal void _ResetFlags(StateFlags sfSet)
        {
            _sfState &= ~sfSet;
        }

        internal bool _TestFlags(StateFlags sfSet)
        {
            // True when any of the given bits is set.
            return (_sfState & sfSet) > 0;
        }
        #endregion

        private void AddRootPath(bool bIncludeRoot, StringBuilder sbRet)
        {
            Stack stkPath = new Stack();

            DirectoryRecord dirCurrent = Parent;
            while (dirCurrent != null)
            {
                // An ancestor is pushed unless IsRoot() is true for it and bIncludeRoot is false.
                // The stack reverses the upward walk, so names come out top-down.
                if (!dirCurrent.IsRoot() | bIncludeRoot)
                    stkPath.Push(dirCurrent.Name);

                dirCurrent = dirCurrent.Parent;
            }

            while (stkPath.Count > 0)
            {
                if (sbRet.Length > 0)
                    sbRet.Append(Path.DirectorySeparatorChar);

                sbRet.Append((string)stkPath.Pop());
            }
        }

        #region Fields
        private string _strName = String.Empty;
        private DirectoryRecord _objParent;
        private StateFlags _sfState;
        private long _lnSize;
        /// <summary>
        /// Timestamps stay at DateTime.MinValue until they are set.
        /// </summary>
        private DateTime _dtCreationTime = DateTime.MinValue;
        private DateTime _dtLastAccessTime = DateTime.MinValue;
        private DateTime _dtLastWriteTime = DateTime.MinValue;
        private FileAttributes _faAttributes;
        #endregion;
    }
}
