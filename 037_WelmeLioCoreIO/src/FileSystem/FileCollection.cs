/*
 * Keeps one folder's entries in an array sorted by name, ignoring case, and finds them by binary
 * search. Add, rename, move and delete go to the owning Device when one exists; otherwise they go
 * straight to the in-memory _Add, _Rename, _Unlink and _Remove helpers. Those helpers keep the
 * file and directory counts, the parent link, the sync and refresh flags and the change events in
 * step with the array, while the Arr* helpers only shift entries and bump a version counter. The
 * counter lets the nested enumerator throw once the array changes under it. Directory entries
 * carry child collections, which removal clears and the flag helpers walk recursively.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Collections;

namespace WelmeLio.Core.IO.FileSystem
{
    /// <summary>Represents a collection of files/directories inside a folder/drive.</summary>
    public class FileCollection : ICollection
    {
        /// <summary>
        /// Length of a fresh array and of the array after a clear; growth then doubles from the
        /// current length.
        /// </summary>
        private const int _defaultCapacity = 16;		// Default starting capacity.

        /// <summary>
        /// Null for a collection made with the public constructor, which then has no Root device,
        /// accepts every file, fires no events and reports IsReadOnly false.
        /// </summary>
        private Directory   dirOwner  = null;                   // Owner of these files.

        /// <summary>
        /// Only the first nArrSize slots hold entries, kept in ascending name order so
        /// ArrLocatePosition can binary search; slots past that are null.
        /// </summary>
        private File[]      afValues  = null;                   // Arrary contain the entries sorted on comparer.
        private int         nArrSize  = 0;                      // Size of the useable values.
        /// <summary>
        /// Raised by every slot insert, removal and clear; an Enumerator records it when created
        /// and throws once it differs.
        /// </summary>
        private int         nVersion  = 0;                      // Version counter for change controlled enumeration.
        /// <summary>
        /// Case-insensitive FileNameComparer used by every binary search here.
        /// </summary>
        private IComparer   compName  = null;

        /// <summary>
        /// Kept by _Add, _AddDir and _Remove according to IsDirectory, and zeroed by ArrClear.
        /// </summary>
        private int         nFileCount  = 0;                    // How many files we have.
        private int         nDirCount   = 0;                    // How many directories we have.

        #region Constructor

        /// <summary>
        /// Builds an ownerless collection, so every operation stays in memory.
        /// </summary>
        public FileCollection()
            : this(null)
        {
        }

        internal FileCollection(Directory dirOwner)
        {
            this.dirOwner  = dirOwner;
            afValues       = new File[_defaultCapacity];
            // compName must exist before any lookup, since every search passes it to BinarySearch.
            compName       = new FileNameComparer();
        }

        #endregion

        #region Add, Rename, Move, & Delete files.

        // Do a physical add..., this will wind up in a File System added.
        public void Add(File fileAdd)
        {
            // With a device the add is passed to its PhysicalAdd together with the owner; without
            // one the entry goes straight into the array through _Add.
            Device devRoot = Root;

            if (devRoot != null)
                devRoot.PhysicalAdd(dirOwner, fileAdd);
            else
                _Add(fileAdd);
        }

        /// <summary>Performs a FileInfo.MoveTo() for the file.  This will cause an update of the parent's file system.</summary>
        public void Rename(File fileRename, string strTo)
        {
            // Only entries whose parent is this collection's owner are renamed; any other file is
            // ignored without error.
            if (IsMine(fileRename))
            {
                Device devRoot = Root;

                if (devRoot != null)
                    devRoot.PhysicalRename(fileRename, strTo);
                else
                    _Rename(fileRename, strTo);
            }
        }

        /// <summary>Moves a file to another directory.</summary>
        /// <param name="fileMove">What file we're moving.</param>
        /// <param name="dirDest">Where to move it.</param>
        public void Move(File fileMove, Directory dirDest)
        {
            // A move into the same owning directory, or of a file not held here, does nothing.
            if (IsMine(fileMove) && dirDest != dirOwner)
            {
                Device devRoot = Root;

                if (devRoot != null)
                    devRoot.PhysicalMove(fileMove, dirDest);
                else
                {
                    // _Unlink rather than _Remove keeps a moved directory's children, so its
                    // contents travel with it into dirDest's collection, where _Add applies that
                    // directory's filter and raises its events.
                    _Unlink(fileMove);
                    dirDest._Children._Add(fileMove);
                }
            }
        }

        /// <summary>Deletes a file from the collection.  This will cause an update of the File System for the top root.</summary>
        public void Delete(File fileDelete)
        {
            if (IsMine(fileDelete))
            {
                Device devRoot = Root;
                // A directory has its contents deleted first, recursively, so its children go
                // before the entry itself.
                Directory dirCast = DirectoryCast(fileDelete);

                if (dirCast != null)
                    dirCast.Files.DeleteAll(true);

                if (devRoot != null)
                    devRoot.PhysicalDelete(fileDelete);
                else
                    _Remove(fileDelete);
            }
        }

        /// <summary>Will delete all the files in the collection.  This will cause an update of the File System for the top root.</summary>
        /// <param name="bRecurse">If true all the files in the sub-directories are also deleted.</param>
        public void DeleteAll(bool bRecurse)
        {
            Device devRoot = Root;
            // Entries are first copied to stacks because _Remove shifts afValues and shrinks
            // nArrSize, which would make an index loop skip entries; all plain files are then
            // deleted before any directory.
            Stack stkFiles = new Stack();
            Stack stkDirs = new Stack();

            for (int n = 0; n < nArrSize; n++)
            {
                File fileCurrent = afValues[n];

                if (fileCurrent.IsDirectory())
                    stkDirs.Push(fileCurrent);
                else
                    stkFiles.Push(fileCurrent);
            }

            // Del all the files.
            while (stkFiles.Count > 0)
            {
                // Popping reverses the sorted order, so entries go from the last name to the
                // first.
                if (devRoot != null)
                    devRoot.PhysicalDelete((File)stkFiles.Pop());
                else
                    _Remove((File)stkFiles.Pop());
            }

            // Now do all the directories.
            while (stkDirs.Count > 0)
            {
                File fileCurrent = (File)stkDirs.Pop();

                // If we are doing a recursive delete now is the time to do it!  While files are still
                // in the collection...
                if (bRecurse)
                {
                    Directory dirCast = DirectoryCast(fileCurrent);

                    if (dirCast != null)
                        dirCast.Files.DeleteAll(bRecurse);
                }

                // When bRecurse is false a directory is handed over whole, with no per-child
                // delete calls before it.
                if (devRoot != null)
                    devRoot.PhysicalDelete(fileCurrent);
                else
                    _Remove(fileCurrent);
            }
        }

        #endregion

        public File GetByIndex(int nIndex)
        {
            return this[nIndex];
        }

        /// <summary>
        /// Matching ignores case, so "Readme.TXT" is found when "readme.txt" is stored.
        /// </summary>
        public bool Contains(string key)
        {
            return ArrLocatePosition(key) >= 0;
        }

        /// <summary>
        /// Matches by name only, so a different File object with the same name counts as contained.
        /// </summary>
        public bool Contains(File value)
        {
            return ArrLocatePosition(value.Name) >= 0;
        }

        /// <summary>
        /// Returns the sorted position, or a negative value whose bitwise complement is where the
        /// name would go; with "a" and "c" stored, "b" gives ~1, that is -2.
        /// </summary>
        public int IndexOfFile(string key)
        {
            return ArrLocatePosition(key);
        }

        public int IndexOfFile(File value)
        {
            return ArrLocatePosition(value.Name);
        }

        #region Indexing and such.

        /// <summary>
        /// Reads the backing array directly, so an index from Count up to the capacity returns null
        /// rather than throwing.
        /// </summary>
        public File this[int nIndex]
        {
            get
            {
                return afValues[nIndex];
            }
        }

        /// <summary>
        /// Returns null when no entry has that name, ignoring case.
        /// </summary>
        public File this[string key]
        {
            get
            {
                return ArrLocate(key);
            }
        }

        #endregion

        #region Collection properties

        public bool IsFixedSize
        {
            get
            {
                return IsReadOnly;
            }
        }

        /// <summary>
        /// True whenever an owning directory exists; IsFixedSize mirrors this value.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (dirOwner != null)
                    return true;

                return false;
            }
        }

        public int FileCount
        {
            get
            {
                return nFileCount;
            }
        }

        public int DirectoryCount
        {
            get
            {
                return nDirCount;
            }
        }

        #endregion

        #region Clear, etc...

        /// <summary>
        /// Drops every entry from memory, firing Deleted for each and clearing child collections,
        /// without going through a device even when one exists.
        /// </summary>
        public void Clear()
        {
            _Clear(true);
        }

        /// <summary>
        /// Sets the flags on each entry and, when bRecurse is true, on every entry below each
        /// directory, depth first.
        /// </summary>
        internal void _SetAllFlags(File.StateFlags sfSet, bool bRecurse)
        {
            for (int n = 0; n < nArrSize; n++)
            {
                File fileCurrent = afValues[n];

                fileCurrent._SetFlags(sfSet);

                if (bRecurse)
                {
                    FileCollection scChildren = RecursionCast(fileCurrent);

                    if (scChildren != null)
                        scChildren._SetAllFlags(sfSet, bRecurse);
                }
            }
        }

        /// <summary>
        /// Same walk as _SetAllFlags, but it clears the given flags instead.
        /// </summary>
        internal void _ResetAllFlags(File.StateFlags sfReset, bool bRecurse)
        {
            for (int n = 0; n < nArrSize; n++)
            {
                File fileCurrent = afValues[n];

                fileCurrent._ResetFlags(sfReset);

                if (bRecurse)
                {
                    FileCollection scChildren = RecursionCast(fileCurrent);

                    if (scChildren != null)
                        scChildren._ResetAllFlags(sfReset, bRecurse);
                }
            }
        }

        /// <summary>
        /// Flagged entries are removed through _Remove, which clears their children; recursion only
        /// enters directories that stay.
        /// </summary>
        internal void _RemoveAllFlagged(File.StateFlags sfCheck, bool bRecurse)
        {
            for (int n = 0; n < nArrSize; )
            {
                File fileCurrent = afValues[n];

                if (fileCurrent._TestFlags(sfCheck))
                    _Remove(n);
                else
                {
                    if (bRecurse)
                    {
                        FileCollection scChildren = RecursionCast(fileCurrent);

                        if (scChildren != null)
                            scChildren._RemoveAllFlagged(sfCheck, bRecurse);
                    }

                    // The index advances only when nothing was removed, since a removal shifts the
                    // next entry into slot n.
                    n++;
                }
            }
        }

        /// <summary>
        /// Merges one scanned entry and returns true only when it was inserted as new. It returns
        /// false when an existing entry was updated, or when the device filter rejected the file;
        /// in that case nothing changes and no event fires.
        /// </summary>
        internal bool _Add(File fileNew)
        {
            bool bNew = false;

            if (FilterFile(fileNew))
            {
                File fileCast = fileNew;
                File fileOld = null;

                // If the file is not a IsDirectory()
                // File but it looks like one make it one.
                if (!fileNew.IsDirectory() && (fileNew.Attributes & System.IO.FileAttributes.Directory) != 0)
                    fileCast = new Directory(dirOwner, fileNew);

                // See if this file is already in our collection.  If is
                // and the types don't match, then we toss it we'll re-add it.
                int nLocPos = ArrLocatePosition(fileNew.Name);

                if (nLocPos >= 0)
                {
                    fileOld = afValues[nLocPos];
                    // A stored file where a directory now arrives, or the reverse, is removed with
                    // its Deleted event, and the new object is inserted in its place.
                    if (fileOld.IsDirectory() != fileCast.IsDirectory())
                    {
                        _Remove(nLocPos);
                        fileOld = null;
                    }
                }

                // New addition?
                if (fileOld == null)
                {
                    ArrInsert(fileCast);

                    fileOld = fileCast;

                    if (fileOld.IsDirectory())
                        nDirCount++;
                    else
                        nFileCount++;

                    bNew = true;
                }
                else
                {
                    // if a file is now a directory.  We don't have to worry about
                    // the reverse scenario since the code above would have killed
                    // the entry so it would have been a new addition.

                    if (fileOld.IsDirectory() && (fileOld.CompareTo(fileCast) != 0))
                        fileOld._SetFlags(File.StateFlags.NeedsRefresh);

                    // The object already in the array stays in place and only its metadata is
                    // copied from fileCast.
                    fileOld.Size           = fileCast.Size;
                    fileOld.Attributes     = fileCast.Attributes;
                    fileOld.LastAccessTime = fileCast.LastAccessTime;
                    fileOld.CreationTime   = fileCast.CreationTime;
                    fileOld.LastWriteTime  = fileCast.LastWriteTime;
                }

                // Make sure the parent is set.
                fileOld._Parent = dirOwner;

                // Mark it as synch'd
                fileOld._ResetFlags(File.StateFlags.SyncMark);

                // Fire up an event.
                FireFileChangeEvent(bNew ? Device.FileChangeArgs.Action.Added : Device.FileChangeArgs.Action.Changed, fileOld);
            }

            return bNew;
        }

        /// <summary>
        /// Directory-only counterpart of _Add working from a bare name: no filter is applied, a
        /// same-named file entry is replaced, and an existing directory is kept but flagged
        /// NeedsRefresh.
        /// </summary>
        internal bool _AddDir(string strName)
        {
            bool bNew = false;
            File fileOld = null;
            int nLocPos = ArrLocatePosition(strName);

            if (nLocPos >= 0)
            {
                fileOld = afValues[nLocPos];
                if (!fileOld.IsDirectory())
                {
                    _Remove(nLocPos);
                    fileOld = null;
                }
            }

            if (fileOld == null)
            {
                File dir = new Directory(dirOwner, strName);

                ArrInsert(dir);

                fileOld = dir;

                nDirCount++;

                bNew = true;
            }
            else
                fileOld._SetFlags(File.StateFlags.NeedsRefresh);

            // Make sure the parent is set.
            fileOld._Parent = dirOwner;

            // Mark it as synch'd
            fileOld._ResetFlags(File.StateFlags.SyncMark);

            FireFileChangeEvent(bNew ? Device.FileChangeArgs.Action.Added : Device.FileChangeArgs.Action.Changed, fileOld);

            return bNew;
        }

        /// <summary>
        /// The name test is case-sensitive, so a case-only rename still re-inserts the entry under
        /// the new spelling.
        /// </summary>
        internal void _Rename(File fileRename, string strTo)
        {
            if (fileRename.Name != strTo)
            {
                // The entry is taken out under its old name before renaming, because its sorted
                // slot depends on the name; ArrRemove changes no counts and fires no event.
                ArrRemove(fileRename);
                int nOtherPos = ArrLocatePosition(strTo);
                // Any other entry already holding the target name is removed fully, with its
                // Deleted event and its children cleared.
                if (nOtherPos >= 0)
                    _Remove(nOtherPos);
                fileRename._Name = strTo;
                ArrInsert(fileRename);

                FireFileChangeEvent(Device.FileChangeArgs.Action.Changed, fileRename);
            }
        }

        /// <summary>
        /// The file must be present: a missing name yields a negative index, and indexing afValues
        /// with it throws.
        /// </summary>
        internal void _Remove(File fileRemove)
        {
            _Remove(ArrLocatePosition(fileRemove.Name));
        }

        // Takes the entry out without clearing its children, as a move needs.
        internal void _Unlink(File fileRemove)
        {
            _Remove(ArrLocatePosition(fileRemove.Name), false);
        }

        /// <summary>
        /// The Deleted event fires first, while the entry is still in the array with its parent
        /// set.
        /// </summary>
        private void _Remove(int nIndex, bool bClearChildren = true)
        {
            File fileRemove = afValues[nIndex];
            FileCollection scChildren = RecursionCast(fileRemove);

            FireFileChangeEvent(Device.FileChangeArgs.Action.Deleted, fileRemove);

            if (scChildren != null)
            {
                if (bClearChildren)
                    scChildren._Clear(true);
                // RecursionCast decides the kind, matching how _Add counted the entry.
                nDirCount--;
            }
            else
            {
                nFileCount--;
            }

            fileRemove._Parent = null;

            ArrRemoveAt(nIndex);
        }

        /// <summary>
        /// Removes slot 0 until the array is empty so each entry gets its event and counter update,
        /// then ArrClear installs a fresh default-size array.
        /// </summary>
        private void _Clear(bool bRecurse)
        {
            while (nArrSize > 0)
                _Remove(0);

            ArrClear();
        }

        #endregion

        #region helpers

        /// <summary>
        /// Compares parent references; in an ownerless collection any file whose parent is null
        /// counts as held here.
        /// </summary>
        private bool IsMine(File fileTest)
        {
            return fileTest._Parent == dirOwner;
        }

        /// <summary>
        /// Device reported by the owner's Root, or null without an owner; null means no filtering,
        /// no events and purely in-memory changes.
        /// </summary>
        private Device Root
        {
            get
            {
                Device devRoot = null;

                if (dirOwner != null)
                    devRoot = dirOwner.Root;

                return devRoot;
            }
        }

        private FileCollection RecursionCast(File fileTest)
        {
            if (fileTest.IsDirectory())
                return ((Directory)fileTest)._Children;

            return null;
        }

        private Directory DirectoryCast(File fileTest)
        {
            return fileTest as Directory;
        }

        /// <summary>
        /// With no device every file passes; otherwise the device's Filter decides.
        /// </summary>
        private bool FilterFile(File fileTest)
        {
            Device devParent = Root;
            return devParent == null || devParent.Filter.TestFile(fileTest);
        }

        private bool FilterFile(string strFileName)
        {
            Device devParent = Root;
            return devParent == null || devParent.Filter.TestFile(strFileName);
        }

        private void FireFileChangeEvent(Device.FileChangeArgs.Action actChange, File fileChanged)
        {
            Device devParent = Root;

            if (devParent != null)
                devParent.OnFileChange(actChange, fileChanged);
        }

        #endregion

        #region ICollection Members

        public int Count
        {
            get
            {
                return nArrSize;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// All checks run before any copy, so a too-small target is left untouched; for Count 3 at
        /// nIndex 2 the array needs a length of 5 or more.
        /// </summary>
        void ICollection.CopyTo(Array array, int nIndex)
        {
            if (array == null)
                throw new ArgumentNullException("array", "ArgumentNull_Array");

            if (array.Rank != 1)
                throw new ArgumentException("Arg_RankMultiDimNotSupported");

            if (nIndex < 0)
                throw new ArgumentOutOfRangeException("arrayIndex", "ArgumentOutOfRange_NeedNonNegNum");

            if ((array.Length - nIndex) < Count)
                throw new ArgumentException("Arg_ArrayPlusOffTooSmall");

            for (int n = 0; n < Count; n++)
                array.SetValue(afValues[n], n + nIndex);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Enumerates slots 0 to Count-1 and fails if the collection changes meanwhile.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator(this, 0, nArrSize);
        }

        #endregion

        #region private file list handling

        private File ArrLocate(string strName)
        {
            int nPos = ArrLocatePosition(strName);

            if (nPos >= 0)
                return afValues[nPos];

            return null;
        }

        /// <summary>
        /// BinarySearch hands FileNameComparer each stored File first and the searched name second,
        /// which is why the comparer can cast them to File and string.
        /// </summary>
        private int ArrLocatePosition(string strName)
        {
            return Array.BinarySearch(afValues, 0, nArrSize, strName, compName);
        }

        /// <summary>
        /// Overwrites a same-named entry in place without touching counters or the version.
        /// Otherwise the complement of the search result is the insertion point: with "a" and "c"
        /// stored, "b" searches to -2, and ~(-2) puts it at 1.
        /// </summary>
        public int ArrInsert(File value)
        {
            if (value == null)
                throw new ArgumentNullException("value", "ArgumentNull_Key");

            int nPos = ArrLocatePosition(value.Name);

            // Replace existing entry?
            if (nPos >= 0)
            {
                afValues[nPos] = value;
                return nPos;
            }

            ArrInsertAt(~nPos, value);
            return ~nPos;
        }

        /// <summary>
        /// Grows the array when it is full, then shifts the tail one slot right to open nIndex.
        /// </summary>
        private void ArrInsertAt(int nIndex, File value)
        {
            if (nArrSize == afValues.Length)
                EnsureCapacity(nArrSize + 1);

            if (nIndex < nArrSize)
                Array.Copy(afValues, nIndex, afValues, nIndex + 1, nArrSize - nIndex);

            afValues[nIndex] = value;

            nArrSize++;
            nVersion++;
        }

        private void ArrRemove(File value)
        {
            if (value == null)
                throw new ArgumentNullException("value", "ArgumentNull_Key");

            int nPos = ArrLocatePosition(value.Name);

            if (nPos >= 0)
                ArrRemoveAt(nPos);
        }

        private void ArrRemoveAt(int nIndex)
        {
            if ((nIndex < 0) || (nIndex >= nArrSize))
                throw new ArgumentOutOfRangeException("nIndex", "ArgumentOutOfRange_Index");

            // Cheap do a decrement first to avoid the array copy.
            nArrSize--;

            if (nIndex < nArrSize)
                Array.Copy(afValues, nIndex + 1, afValues, nIndex, nArrSize - nIndex);

            // Nulls the vacated last slot so the array keeps no reference to the removed entry.
            afValues[nArrSize] = null;

            nVersion++;
        }

        /// <summary>
        /// Doubles the length, or uses min when that is larger; a full 16-slot array needing 17
        /// grows to 32.
        /// </summary>
        private void EnsureCapacity(int min)
        {
            int nNewCapacity = ((afValues.Length == 0) ? _defaultCapacity : (afValues.Length * 2));

            if (nNewCapacity < min)
                nNewCapacity = min;

            Capacity = nNewCapacity;
        }

        private int Capacity
        {
            get
            {
                return afValues.Length;
            }

            // Refuses to shrink below the live entries; zero or less installs a fresh default-size
            // array.
            set
            {
                if (value != afValues.Length)
                {
                    if (value < nArrSize)
                        throw new ArgumentOutOfRangeException("value", "ArgumentOutOfRange_SmallCapacity");

                    if (value > 0)
                    {
                        File[] newarrayValues = new File[value];

                        if (nArrSize > 0)
                            Array.Copy(afValues, 0, newarrayValues, 0, nArrSize);

                        afValues = newarrayValues;
                    }
                    else
                    {
                        afValues = new File[_defaultCapacity];
                    }
                }
            }
        }

        /// <summary>
        /// Nulls the used slots, bumps the version so open enumerators fail, zeroes every counter
        /// and replaces the array with a new default-capacity one.
        /// </summary>
        private void ArrClear()
        {
            Array.Clear(afValues, 0, nArrSize);

            nVersion++;

            // Quickie reset.
            nArrSize = 0;
            nFileCount = 0;
            nDirCount = 0;
            afValues = new File[_defaultCapacity];
        }

        #endregion

        // Proper change controlled enumerator.
        private class Enumerator : IEnumerator
        {
            private FileCollection fcOwner;
            private int            nIndex;
            private int            nStartIndex; // Start.
            private int            nEndIndex;   // One past last->(nStart + nCount)
            private int            nVersion;
            private bool           bCurrent;

            #region Constructor

            /// <summary>
            /// Starts one slot before nIndex so the first MoveNext lands on it, and remembers the
            /// owner's version.
            /// </summary>
            internal Enumerator(FileCollection fcOwner, int nIndex, int count)
            {
                this.fcOwner = fcOwner;
                this.nIndex = nIndex - 1;
                this.nStartIndex = nIndex;
                this.nEndIndex = nIndex + count;
                this.nVersion = fcOwner.nVersion;
                bCurrent = false;
            }

            #endregion

            #region Enumerator Members

            /// <summary>
            /// Copies the position and version; the clone shares the same owner.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }

            /// <summary>
            /// Throws once the collection has changed, else steps forward and returns true while
            /// the index is below nEndIndex.
            /// </summary>
            public bool MoveNext()
            {
                if (this.nVersion != fcOwner.nVersion)
                    throw new InvalidOperationException("InvalidOperation_EnumFailedVersion");

                nIndex++;

                if (nIndex < nEndIndex)
                {
                    bCurrent = true;
                    return true;
                }

                bCurrent = false;
                return false;
            }

            /// <summary>
            /// Throws after any change, before the first MoveNext, and after MoveNext has returned
            /// false.
            /// </summary>
            object IEnumerator.Current
            {
                get
                {
                    if (nVersion != fcOwner.nVersion)
                        throw new InvalidOperationException("EnumFailedVersion");

                    if (!bCurrent)
                        throw new InvalidOperationException("InvalidOperation_EnumOpCantHappen");

                    return fcOwner.afValues[nIndex];
                }
            }

            public File Current
            {
                get { return (File)(((IEnumerator)this).Current); }
            }

            /// <summary>
            /// Rewinds to just before the start, but still fails after a change.
            /// </summary>
            public void Reset()
            {
                if (nVersion != fcOwner.nVersion)
                    throw new InvalidOperationException("EnumFailedVersion");

                nIndex = nStartIndex - 1;
                bCurrent = false;
            }

            #endregion
        }

        // Makes compares ignore case.
        private class FileNameComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// x is a stored File and y the searched name; String.Compare with true ignores case
            /// under the current culture.
            /// </summary>
            public int Compare(object x, object y)
            {
                return String.Compare(((File)x).Name, (string)y, true);
            }

            #endregion
        }
    }
}
