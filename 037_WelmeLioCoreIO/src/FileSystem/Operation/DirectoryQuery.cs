using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using WelmeLio.Core.IO.FileSystem.DeviceFilter;
using WelmeLio.Core.IO.FileSystem.Structure;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.IO.FileSystem.Operation
{
    /// <summary>
    /// This class helps to filter a directory root with a function and LINQ.
    /// </summary>
    public class DirectoryQuery
    {
        /// <summary>
        /// These combo values tell this class whether to iterate a file, or a directory or both.
        /// </summary>
        [Flags]
        public enum FileType
        {
            /// <summary>The test filter function will test the file.</summary>
            File = 0x01,
            /// <summary>The test filter function will test the directory.</summary>
            Directory = 0x02
        }

        /// <summary>
        /// Iteration starts here; the root itself is never yielded.
        /// </summary>
        readonly DirectoryRecord _directoryRoot;///Old Wordy style name - FILE_DIRECTORY_REFERENCE_THAT_ALL_OPERATIONS_FILTER_WILL_BE_APPLIED_TO
        bool _bIncludeSubDirs = true;
        FileType _fileType;

        /// <summary>
        /// So I can hold many filters if I wish an deal with the recursion just once, I load it into the constructor. create it, move on.
        /// </summary>
        ///<param name="directoryRoot">The Root directory that gets iterated for each filter provided</param>
        public DirectoryQuery(DirectoryRecord directoryRoot) : this(directoryRoot, true, FileType.File | FileType.Directory)
        {
        }
        
        /// <summary>
        /// So I can hold many filters if I wish an deal with the recursion just once, I load it into the constructor. create it, move on.
        /// </summary>
        ///<param name="directoryRoot">The Root directory that gets iterated for each filter provided</param>
        ///<param name="bIncludeSubDirs">Recurse the directory</param>
        public DirectoryQuery(DirectoryRecord directoryRoot, bool bIncludeSubDirs) : this(directoryRoot, bIncludeSubDirs, FileType.File | FileType.Directory)
        {
        }

        /// <summary>
        /// So I can hold many filters if I wish an deal with the recursion just once, I load it into the constructor. create it, move on.
        /// </summary>
        ///<param name="directoryRoot">The Root directory that gets iterated for each filter provided</param>
        ///<param name="bIncludeSubDirs">Recurse the directory</param>
        ///<param name="fileType">Type of File we'll be looking for, a file, a dir or both</param>
        public DirectoryQuery(DirectoryRecord directoryRoot, bool bIncludeSubDirs, FileType fileType)
        {
            _directoryRoot = directoryRoot;
            _bIncludeSubDirs = bIncludeSubDirs;
            _fileType = fileType;
        }

        public DirectoryRecord Root
        {
            get
            {
                return _directoryRoot;
            }
        }
        
        public FileType FilterType
        {
            get
            {
                return _fileType;
            }
            set
            {
                _fileType = value;
            }
        }
        
        public bool IncludeSubDirs
        {
            get
            {
                return _bIncludeSubDirs;
            }
            set
            {
                _bIncludeSubDirs = value;
            }
        }
        
        public FileRecord FirstNameMatch(string strFilter)
        {
            // Matches only the record Name with IsWildcardMatch; the path Match methods use
            // FullName.
            return this.IterateFiles().FirstOrDefault((@file) => {//LINQ can do much more
                return @file.Name.IsWildcardMatch(strFilter, true);
            });
        }

        public string FirstNameMatchPath(string strFilter)
        {
            FileRecord _file = FirstNameMatch(strFilter);
            if (_file != null)
            {
                return _file.FullName;
            }
            return string.Empty;
        }

        public IEnumerable<FileRecord> AllNameMatches(string strFilter)
        {
            // Lazy: the tree is walked each time the result is enumerated, so it reflects the tree
            // at that moment.
            return this.IterateFiles().Where((@file) => {///LINQ for select functions.
                return @file.Name.IsWildcardMatch(strFilter, true);
            });
        }

        public FileRecord FirstPathMatch(string strFilter)
        {
            return this.IterateFiles().FirstOrDefault((@file) => {
                return @file.FullName.IsWildcardMatch(strFilter, true);
            });
        }

        public IEnumerable<FileRecord> AllPathMatches(string strFilter)
        {
            return this.IterateFiles().Where((@file) => {
                return @file.FullName.IsWildcardMatch(strFilter, true);
            });
        }

        public FileRecord SelectFirst(FilterAcceptReject filterAcceptReject)
        {
            return this.IterateFiles().FirstOrDefault(filterAcceptReject.TestFile);
        }

        public IEnumerable<FileRecord> Select(FilterAcceptReject filterAcceptReject)
        {
            return this.IterateFiles().Where(filterAcceptReject.TestFile);
        }

        public FileRecord SelectFirst(Func<FileRecord, bool> filterPredicate)
        {
            return this.IterateFiles().FirstOrDefault(filterPredicate);
        }

        public IEnumerable<FileRecord> Select(Func<FileRecord, bool> filterPredicate)
        {
            return this.IterateFiles().Where(filterPredicate);
        }

        private IEnumerable<FileRecord> IterateFiles()
        {
            DirectoryRecord dirCurrent = _directoryRoot;
            // Each enumeration walks with its own stacks, so enumerations of results from the same
            // query at once do not interfere.
            Stack<DirectoryRecord> _stackDirectory = new Stack<DirectoryRecord>();
            Stack<int> _stackPosition = new Stack<int>();
            int intPosCurrent = 0;
            bool bWantFiles = (_fileType & FileType.File) != 0;
            bool bWantDirectories = (_fileType & FileType.Directory) != 0;
            // An empty root yields nothing; an empty subdirectory is entered and left at once by
            // the pop loop below.
            while (intPosCurrent < dirCurrent.Files.Count)
            {
                FileRecord _file = dirCurrent.Files[intPosCurrent];
                if (_file.IsDirectory() == true)
                {
                    DirectoryRecord _dirEnter = _file as DirectoryRecord; //reference
                    if (bWantDirectories == true)
                    {
                        // A directory is yielded before its contents, giving a depth-first
                        // pre-order.
                        yield return _dirEnter;
                    }
                    if (_bIncludeSubDirs == true)
                    {
                        _stackDirectory.Push(dirCurrent);
                        _stackPosition.Push(intPosCurrent);
                        dirCurrent = _dirEnter; //enter into the child
                        // Set to -1 so the increment below starts the child at index 0.
                        intPosCurrent = -1;
                    }
                } else if (bWantFiles == true) {
                    yield return _file;
                }
                intPosCurrent++;
                // Climbs past every finished level, resuming each parent just after the directory
                // it entered.
                while (intPosCurrent >= dirCurrent.Files.Count && _stackDirectory.Count > 0)
                {//Ups and pops...
                    dirCurrent = _stackDirectory.Pop();
                    intPosCurrent = _stackPosition.Pop() + 1;
                }
            }
        }
    }
}
