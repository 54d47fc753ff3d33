using System;
using System.IO;

namespace WelmeLio.Core.WPFGUI.Common
{
    /// <summary>
    /// Represents a path to an MRU file entry
    /// </summary>
    public class MRUFile : IComparable<MRUFile>
    {
        /// <summary>
        /// The file name for the most recently used file
        /// </summary>
        private readonly string _strFileName;

        /// <summary>
        /// The display name for the most recently used file
        /// </summary>
        private string _strDisplayName;

        /// <summary>
        /// If the file exists
        /// </summary>
        private bool? _bExists;

        /// <summary>
        /// Initialises a new instance of <see cref="MRUFile"/>
        /// </summary>
        /// <param name="strFileName">the path to the
        /// most recently used file</param>
        public MRUFile(string strFileName)
        {
            this._strFileName = strFileName;
        }

        /// <summary>
        /// Gets the path to the file
        /// </summary>
        public string FileName
        {
            get { return this._strFileName; }
        }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string DisplayName
        {
            // Cached after the first read; a missing file gives an empty name, and
            // "C:\Docs\Report.txt" gives "Report".
            get { return this._strDisplayName ?? (this._strDisplayName = this.Exists ? Path.GetFileNameWithoutExtension(this._strFileName) : string.Empty); }
        }

        /// <summary>
        /// Returns a value indicating whether the file exists
        /// </summary>
        public bool Exists
        {
            // The disk is checked once and the answer cached until Refresh, so a file deleted
            // afterwards still reports true.
            get { return this._bExists ?? (bool) (this._bExists = File.Exists(this._strFileName)); }
        }

        /// <summary>
        /// Force the MRU Entry to refresh
        /// </summary>
        public void Refresh()
        {
            // Both caches are cleared together because the display name depends on Exists; the
            // next read of either goes back to disk.
            this._strDisplayName = null;
            this._bExists = null;
        }

        /// <summary>
        /// Compares the current most recently used
        /// file with another one
        /// </summary>
        /// <param name="other">the other most recently used file</param>
        /// <returns>an integer object</returns>
        public int CompareTo(MRUFile other)
        {
            // Paths differing only in letter case compare as equal and so count as the same entry.
            return String.Compare(this._strFileName, other._strFileName, StringComparison.OrdinalIgnoreCase);
        }

        protected bool Equals(MRUFile other)
        {
            return this.CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return this._strFileName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this._strFileName) : 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((MRUFile) obj);
        }
    }
}
