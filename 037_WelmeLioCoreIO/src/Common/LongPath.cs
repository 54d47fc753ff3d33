namespace WelmeLio.Core.IO.Common {
	using System;
	using System.IO;
	public static class LongPath {
		public const string PATH_PREFIX_NET = @"\\";
		public const string LONGPATH_PREFIX_NET = @"\\?\UNC\";
		public const string LONGPATH_PREFIX_LOCAL = @"\\?\";

		/// <summary>
		/// Converts a regular Windows path to a path that can be used for paths perhaps longer than
		/// MAX_PATH (for Windows API calls). UNC network paths are converted to the appropriate
		/// long-path format as well.
		/// </summary>
		/// <param name="path">Path that might be long.</param>
		/// <returns>Path that can be passed to the unmanaged API's that
		///  take Unicode arguments (the "W" calls). Note that ".." and "." are
		///  permitted.</returns>
		public static string MakeLongPath(String path) {
			// See if path is already a long path
			if (path.StartsWith(LONGPATH_PREFIX_LOCAL)) return path;

			// Does it start with a network prefix?
			string res = path;
			// A "\\server\share" path becomes "\\?\UNC\server\share".
			if (res.StartsWith(PATH_PREFIX_NET))
				res = LONGPATH_PREFIX_NET + res.Substring(PATH_PREFIX_NET.Length);
			else if (res.Contains(@":"))
				// No, test to see if relative path is being used
				res = LONGPATH_PREFIX_LOCAL + res;
			else {
				// It's a relative path, get the full name (doesn't support 
				// relative paths with ".." :-()
				res = Combine(Environment.CurrentDirectory, res);
				// Gather rid of the ".\" in the middle (e.g. "c:\X\.\X2")
				while (res.Contains(@"\.\")) res = res.Replace(@"\.\", @"\");
				// Add the prefix
				res = LONGPATH_PREFIX_LOCAL + res;
			}
			// Finally gather rid of any trailing '.' because the Windows API doesn't collapse them
			return res.TrimEnd(new[] { '.' });
		}

		/// <summary>
		/// Removes the long path prefix from the path provided.
		/// </summary>
		/// <param name="path">The path to remove the long path prefix
		/// from.</param>
		/// <returns>The path, if it was a long path; otherwise the input
		/// path.</returns>
		public static string RemoveLongPath( string path) {
			// The UNC prefix is checked first because it also starts with the local prefix.
			if (path.StartsWith(LONGPATH_PREFIX_NET))
				return PATH_PREFIX_NET + path.Substring(LONGPATH_PREFIX_NET.Length);
			if (path.StartsWith(LONGPATH_PREFIX_LOCAL))
				return path.Substring(LONGPATH_PREFIX_LOCAL.Length);
			return path;
		}

		/// <summary>
		/// Trailing dots are trimmed from the second part, so "dir." and "dir" give the same
		/// result.
		/// </summary>
		private static string Combine(string path1, string path2) {
			string s = path1.TrimEnd(LocalPath.DirSeps);
			char c = Path.DirectorySeparatorChar;
			return s + c.ToString() + path2.TrimStart(LocalPath.DirSeps).TrimEnd(new[] { '.' });
		}
	}
}
