using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace WelmeLio.ApplicationCore.Common.Local
{
    /// <summary>
    /// Splits arguments into /name[:value] options and plain entries, which are kept in order.
    /// </summary>
    public class CmdLineParsed
    {
        private readonly List<string> _listEntries = new List<string>();
        private readonly Dictionary<string, string> _dictOptions = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        public CmdLineParsed(string[] astrArgs)
        {
            ProcessArgs(astrArgs);
        }

        public IList<string> Entries { get { return _listEntries; } }

        public IEnumerable<KeyValuePair<string, string>> Options { get { return _dictOptions; } }

        public bool HasOption(string strOptionName)
        {
            return _dictOptions.ContainsKey(strOptionName);
        }

        /// <summary>
        /// Returns null, not empty, for a missing option, because TryGetValue overwrites strValue.
        /// </summary>
        public string GetOptionValue(string strOptionName)
        {
            string strValue = string.Empty;

            _dictOptions.TryGetValue(strOptionName, out strValue);

            return strValue;
        }

        /// <summary>
        /// A missing option or a failed conversion returns tDefault.
        /// </summary>
        public T GetOptionValue<T>(string strOptionName, T tDefault)
        {
            try
            {
                string strValue = string.Empty;
                if(!_dictOptions.TryGetValue(strOptionName, out strValue))
                {
                    return tDefault;
                }

                return (T) Convert.ChangeType(strValue, typeof(T));
            } catch
            {
                return tDefault;
            }
        }

        private void ProcessArgs(string[] astrArgs)
        {
            if(astrArgs.Length == 0)
            {
                return;
            }

            // The match is anchored, so only an argument that starts with '/' is an option.
            Regex rOptions = new Regex(@"^/(?<opt>\w+)(:(?<value>.*))?",
                                       RegexOptions.IgnoreCase | RegexOptions.Compiled);

            Match mtLook;
            int intItem = 0;
            // Skips the first argument when it is part of the running executable's path, in case
            // the caller passed the program name.
            if(Process.GetCurrentProcess().MainModule.FileName.IndexOf(astrArgs[0], StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                intItem++;
            }

            while(intItem < astrArgs.Length)
            {
                mtLook = rOptions.Match(astrArgs[intItem]);

                if(mtLook.Success)
                {
                    // A repeated option name, ignoring case, keeps its last value.
                    _dictOptions[mtLook.Groups["opt"].Value] = mtLook.Groups["value"].Value;
                }
                else
                {
                    _listEntries.Add(astrArgs[intItem]);
                }

                intItem++;
            }
        }
    }
}
