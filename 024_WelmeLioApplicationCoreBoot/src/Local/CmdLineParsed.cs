using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace WelmeLio.ApplicationCore.Boot.Local
{
	/// <summary>
	/// Parses a command line into entries and options
	/// </summary>
	public class CmdLineParsed
	{
		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="astrArgs">Command line</param>
		public CmdLineParsed(string[] astrArgs)
		{
			// Parsing must finish before the read-only view is taken, though the view would still
			// reflect later additions to the list.
			ProcessArgs(astrArgs);
			_rolistEntries = _listEntries.AsReadOnly();
		}
		#endregion

		#region Members

		private readonly List<string> _listEntries = new List<string>();
		private readonly Dictionary<string, string> _dictOptions =
			new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
		private readonly ReadOnlyCollection<string> _rolistEntries;
		#endregion

		#region Properties

		/// <summary>
		/// The list of entries on the command line
		/// </summary>
		public ReadOnlyCollection<string> Entries => _rolistEntries;
		#endregion

		#region Public methods

		/// <summary>
		/// Does the command line have the <c>strOptionName</c> option
		/// </summary>
		/// <param name="strOptionName">Option name</param>
		/// <returns>Yes/no</returns>
		public bool HasOption(string strOptionName) 
			=> _dictOptions.ContainsKey(strOptionName);

		/// <summary>
		/// The string value of the <c>strOptionName</c> option
		/// </summary>
		/// <param name="strOptionName">Option name</param>
		/// <returns>The value</returns>
		public string GetOptionValue(string strOptionName)
		{
			string strValue = string.Empty;
			// A missing option yields null, because TryGetValue overwrites the empty-string
			// default.
			_dictOptions.TryGetValue(strOptionName, out strValue);
			return strValue;
		}

		/// <summary>
		/// The string value of the <c>strOptionName</c> option
		/// </summary>
		/// <param name="strOptionName">Option name</param>
		/// <returns>The value</returns>
		public T GetOptionValue<T>(string strOptionName, T tDefault)
		{
			try
			{
				string strValue = string.Empty;
				if (!_dictOptions.TryGetValue(strOptionName, out strValue))
					return tDefault;
				// A missing option or a value that cannot convert to T returns tDefault.
				return (T) Convert.ChangeType(strValue, typeof (T));
			}
			catch
			{
				return tDefault;
			}
		}
		#endregion

		#region Implementation

		private void ProcessArgs(string[] astrArgs)
		{
			if (astrArgs.Length == 0)
				return;
			// The value group is optional: "/x" gives an empty value, and "/x:a:b" gives "a:b".
			Regex rexOpt = new Regex(@"^/(?<opt>\w+)(:(?<value>.*))?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
			int ii = 0;
			// Skips the first argument when it is a substring of the running executable's path, so
			// a passed program name is not treated as an entry.
			if (Process.GetCurrentProcess().MainModule.FileName.IndexOf(
					astrArgs[0], StringComparison.InvariantCultureIgnoreCase) != -1)
				ii++; // If argv[0] is the assembly name, skip it
			while (ii < astrArgs.Length)
			{
				Match m = rexOpt.Match(astrArgs[ii]);
				if (m.Success)
				{
					// A repeated option name, compared case-insensitively, keeps its last value.
					_dictOptions[m.Groups["opt"].Value] = m.Groups["value"].Value;
				}
				else
				{
					_listEntries.Add(astrArgs[ii]);
				}
				ii++;
			}
		}
		#endregion
	}
}
