using System;
using System.Collections.Generic;

namespace WelmeLio.Core.IO.FileSystem.Structure
{
    /// <summary>
    /// A filter that has a collection of expressions to accept
    /// filenames and a collection of expressions to reject filenames.
    /// </summary>
    public class FilterAcceptReject
    {
        readonly FilterCollection _scFilterAccept;
        readonly FilterCollection _scFilterReject;
        List<Filter> _lstTestFilters;
        int _nVerAccept = -1;
        int _nVerReject = -1;

        /// <summary>
        /// Initializes a new <see cref="FilterAcceptReject"/> class.
        /// </summary>
        public FilterAcceptReject()
        {
            _scFilterAccept = new FilterCollection(true);
            _scFilterReject = new FilterCollection(false);
        }

        /// <summary>
        /// Gets the collection of files to accept.
        /// </summary>
        public FilterCollection AcceptFilter
        {
            get
            {
                return (_scFilterAccept);
            }
        }

        /// <summary>
        /// Gets the collection of files to reject.
        /// </summary>
        public FilterCollection RejectFilter
        {
            get
            {
                return (_scFilterReject);
            }
        }

        /// <summary>
        /// Determines if the <paramref name="fileTest"/> is to be accepted by the filter.  Directories
        /// are always accepted.
        /// </summary>
        /// <param name="fileTest">The <see cref="FileRecord"/> to test.</param>
        /// <returns>True if the file name is whitelisted.</returns>
        public bool TestFile(FileRecord fileTest)
        {
            // With both lists empty, filtering is off and every name is accepted.
            if (UpdateTestArray())
            {
                // Directories always pass, so that the tree can still be browsed.
                if (fileTest.IsDirectory())
                {
                    return (true);
                }
                return (TestValue(fileTest.Name));
            }
            return (true);
        }

        /// <summary>
        /// Determines if the <paramref name="strFileName"/> is to be accepted by the filter.
        /// </summary>
        /// <param name="strFileName">The file name to test.</param>
        /// <returns>True if the file name is whitelisted.</returns>
        public bool TestFile(String strFileName)
        {
            if (UpdateTestArray())
            {
                return (TestValue(strFileName));
            }
            return (true);
        }

        // Tests a file against the whitelist.
        private bool TestValue(String strFileName)
        {
            // The first match in sort order decides whether the name is accepted or rejected.
            for (int nScan = 0; nScan < _lstTestFilters.Count; nScan++)
            {
                if (_lstTestFilters[nScan].IsMatch(strFileName))
                {
                    return(_lstTestFilters[nScan].Accept);
                }
            }
            // A name that matches no filter is rejected when accept filters exist, and accepted
            // when only reject filters are set.
            return (_scFilterAccept.Count == 0);
        }

        // Private helpers.
        bool UpdateTestArray()
        {
            // The cached list is rebuilt only when the version of either collection has changed.
            if (_scFilterAccept.Count > 0 || _scFilterReject.Count > 0)
            {
                // Optimization: update list when it needs it.
                if (_nVerAccept != _scFilterAccept.Version || _nVerReject != _scFilterReject.Version)
                {
                    _lstTestFilters = new List<Filter>();
                    // The list holds the same Filter objects, not copies, so it keeps each one's
                    // owner and Accept value.
                    _lstTestFilters.AddRange(_scFilterAccept);
                    _lstTestFilters.AddRange(_scFilterReject);
                    _lstTestFilters.Sort();
                    _nVerAccept = _scFilterAccept.Version;
                    _nVerReject = _scFilterReject.Version;
                }

                // indicate filtering is enabled.
                return(true);
            }
            return (false);
        }
    }
}
