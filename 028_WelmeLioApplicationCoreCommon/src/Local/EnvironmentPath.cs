/*
 * Loads the current process's PATH at construction, trimming each entry and keeping only those
 * that exist as directories, either directly or after environment variables are expanded. Add and
 * Remove change only this in-memory copy. Save then writes the list back, joined with semicolons,
 * to the process-level variable, leaving other processes and the stored system or user settings
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelmeLio.ApplicationCore.Common.Local
{
    /// <summary>
    /// The PATH entries as a case-insensitive set, so entries differing only in case collapse into
    /// one; a list keeps their order.
    /// </summary>
    public class EnvironmentPath : IEnumerable<string>
    {
        private readonly HashSet<string> _hsPaths = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
        private readonly List<string> _lstPaths = new List<string>();

        public EnvironmentPath()
        {
            string[] astrPath = Environment.GetEnvironmentVariable("path").Split(';');
            string strPath;

            foreach(string strTest in astrPath)
            {
                strPath = strTest.Trim();
                // Empty entries from doubled or trailing semicolons fail the directory check and
                // are dropped.
                if(IsValidPath(strPath) == true && _hsPaths.Add(strPath) == true)
                {
                    _lstPaths.Add(strPath);
                }
            }
        }

        /// <summary>
        /// Entries are stored as given, so %VAR% text that resolves to a directory stays
        /// unexpanded. Duplicates that differ only in case are skipped silently, while a path that
        /// doesn't exist throws.
        /// </summary>
        public void Add(string strNewPath)
        {
            string strPath = strNewPath.Trim();
            if(IsValidPath(strPath) == true)
            {
                if(_hsPaths.Add(strPath) == true)
                {
                    _lstPaths.Add(strPath);
                }
            }
            else
            {
                throw new ArgumentException("The path '" + strNewPath + "' does not exist.");
            }
        }

        public void AddExpanded(string strNewPath)
        {
            Add(Environment.ExpandEnvironmentVariables(strNewPath));
        }

        /// <summary>
        /// Matches ignoring case but without trimming, so the argument must equal the stored entry
        /// apart from case.
        /// </summary>
        public void Remove(string strPath)
        {
            if(_hsPaths.Remove(strPath) == true)
            {
                _lstPaths.RemoveAll(p => string.Equals(p, strPath, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        public void Save()
        {
            StringBuilder sbPath = new StringBuilder();

            foreach(string strPath in _lstPaths)
            {
                // Separators go only between entries, so [A, B] gives A;B with no trailing
                // semicolon.
                if(sbPath.Length > 0)
                {
                    sbPath.Append(';');
                }
                sbPath.Append(strPath);
            }
            Environment.SetEnvironmentVariable("path", sbPath.ToString());
        }


        public IEnumerator<string> GetEnumerator()
        {
            return _lstPaths.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lstPaths.GetEnumerator();
        }

        private bool IsValidPath(string strPath)
        {
            if(Directory.Exists(strPath) == true)
            {
                return true;
            }

            if(Directory.Exists(Environment.ExpandEnvironmentVariables(strPath)) == true)
            {
                return true;
            }
            return false;
        }
    }
}
