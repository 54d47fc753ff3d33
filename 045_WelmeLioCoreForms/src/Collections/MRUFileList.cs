using System;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Forms.Collections
{
    /// <summary>
    /// Class to manage an MRU (Most Recently Used) file list
    /// </summary>
    public class MRUFileList
    {
        /// <summary>
        /// The newest entry is kept at index 0.
        /// </summary>
        private readonly List<string> _lstItems = new List<string>();

        private int _nSizeLimit = 6;

	    /// <summary>
	    /// Default constructor prepares the object for use
	    /// </summary>
	    public MRUFileList()
	    {
	    }

        /// <summary>
        /// Number of entries currently in the list
        /// </summary>
        public int Count
        {
            get { return (_lstItems.Count); }
        }

        /// <summary>
        /// Retrieves a give entry in the list
        /// </summary>
        /// <param name="intIndex">Index of the entry to retrieve</param>
        /// <returns>A full path and filename for a given file</returns>
        public string this[int intIndex]
        {
            get { return _lstItems[intIndex]; }
        }

        /// <summary>
        /// Adds an entry to the list
        /// </summary>
        /// <param name="strFileName">Full path and filename to the file to add</param>
        public void AddEntry(string strFileName)
        {
            // Files that do not exist are ignored and leave the list unchanged.
            if (File.Exists(strFileName))
            {
                // Any earlier copy, compared ignoring case, is removed first, so a reopened file
                // moves to the front instead of appearing twice.
                _lstItems.RemoveAll(f => string.Compare(f, strFileName, StringComparison.OrdinalIgnoreCase) == 0);

                // Oldest entries are dropped from the end before the new one goes in at the front.
                while (_lstItems.Count > _nSizeLimit)
                {
                    _lstItems.RemoveAt(_lstItems.Count - 1);
                }

                _lstItems.Insert(0, strFileName);
            }
        }

        /// <summary>
        /// Removes all of the items from the list
        /// </summary>
        public void Clear()
        {
            _lstItems.Clear();
        }
    }
}
