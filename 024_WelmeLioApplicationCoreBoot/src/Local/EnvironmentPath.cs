using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;

namespace WelmeLio.ApplicationCore.Boot.Local
{
    /// <summary>
    ///     <para>Facilities for accessing and updating the environment search path.</para>
    /// </summary>
    public class EnvironmentPath : IEnumerable<string>
    {
        /// <summary>
        /// Directory names are compared without regard to case, so entries that differ only in case
        /// are kept once and Remove matches them the same way.
        /// </summary>
        readonly HashSet<string> _hsPaths = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// The directories in their search order, holding the same entries as the set.
        /// </summary>
        readonly List<string> _lstPaths = new List<string>();

        /// <summary>
        /// 	<para>Initializes a new instance of the <see cref="EnvironmentPath" /> class.</para>
        /// </summary>
        public EnvironmentPath()
        {
            // Only the current process's copy of the variable is read here.
            string strPaths = Environment.GetEnvironmentVariable("path");

            if (!string.IsNullOrEmpty(strPaths))
            {
                string strTest;
                // The split keeps empty segments and directories that do not exist, so the
                // validity check below filters them out; duplicates collapse in the set and the
                // original order is kept in the list.
                foreach (string path in strPaths.Split(';'))
                {
                    strTest = path.Trim();
                    if (IsValidPath(strTest) && _hsPaths.Add(strTest))
                        _lstPaths.Add(strTest);
                }
            }
        }

        /// <summary>
        ///     <para>Returns an enumerator that iterates through the environment search
        ///         path directories.</para>
        /// </summary>
        /// <returns>
        ///		A <see cref="IEnumerator{String}" /> object used to iterate through the collection.
        ///	</returns>
        /// <seealso cref="IEnumerable{String}.GetEnumerator()" />
        public IEnumerator<string> GetEnumerator()
        {
            return _lstPaths.GetEnumerator();
        }

        /// <summary>
        ///     <para>Returns an enumerator that iterates through the environment search
        ///         path directories.</para>
        /// </summary>
        /// <returns>
        ///		A <see cref="IEnumerator" /> object used to iterate through the collection.
        ///	</returns>
        /// <seealso cref="IEnumerable.GetEnumerator()" />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstPaths.GetEnumerator();
        }

        /// <summary>
        ///     <para>
        ///     Adds a new entry to the environment variable search path. The new
        /// 	environment variable is not saved until the <see cref="Save()" /> method
        /// 	is called.
        ///     </para>
        /// </summary>
        /// <param name="strNewPath">The directory to add to the search path.</param>
        public void Add(string strNewPath)
        {
            // A null argument throws NullReferenceException here, before the validity check runs.
            string strTmp = strNewPath.Trim();

            if (IsValidPath(strTmp))
            {
                if (_hsPaths.Add(strTmp))
                    _lstPaths.Add(strTmp);
            }
            else
                throw new ArgumentException("The path '" + strNewPath + "' does not exist.");
        }

        /// <summary>
        /// 	<para>
        /// 	Used to add an expanded path to the environment variable search
        /// 	path.
        /// 	</para>
        /// </summary>
        /// <param name="strNewPath">
        ///		The path to add to the environment variable is optionally expanded 
        /// 	as an environment variable.
        /// </param>
        /// <remarks>
        /// 	<para>
        /// 	The new environment variable is not saved until the <see cref="Save()" />
        /// 	method is called.
        /// 	</para>
        /// </remarks>
        public void AddExpanded(string strNewPath)
        {
            Add(Environment.ExpandEnvironmentVariables(strNewPath));
        }

        /// <summary>
        /// 	<para>Removes a directory from the environment search path.</para>
        /// </summary>
        /// <param name="strPath">The directory to remove.</param>
        /// <remarks>
        ///		<para>The environment variable is not updated until
        ///			<see cref="Save()" /> is called.</para>
        /// </remarks>
        public void Remove(string strPath)
        {
            // No trimming happens here, so the argument must match a stored entry apart from
            // letter case.
            if (_hsPaths.Remove(strPath))
                _lstPaths.RemoveAll(p => string.Equals(p, strPath, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        ///     <para>Seralizes and saves the environment variables.</para>
        /// </summary>
        /// <remarks>
        ///		<para>Changes to the environment variables are stored to memory
        ///			until this method is called.</para>
        /// </remarks>
        public void Save()
        {
            StringBuilder sbBuild = new StringBuilder();

            // The list keeps the original order, so the rewritten path lists its
            // directories in the same order as before.
            foreach (string path in _lstPaths)
            {
                if (sbBuild.Length > 0)
                    sbBuild.Append(';');

                sbBuild.Append(path);
            }

            // Only the current process's environment changes, which also affects child processes
            // started later; the machine and user settings are left alone.
            Environment.SetEnvironmentVariable("path", sbBuild.ToString());
        }

        private bool IsValidPath(string strPath)
        {
            if (Directory.Exists(strPath))
                return true;

            // An entry still holding variables such as %SystemRoot% is accepted if it exists once
            // expanded, and it is stored unexpanded.
            if (Directory.Exists(Environment.ExpandEnvironmentVariables(strPath)))
                return true;

            return false;
        }
    }
}
