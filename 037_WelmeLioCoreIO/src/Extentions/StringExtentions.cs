/*
 * Formats byte counts for display and builds names and paths: the next unused file or directory
 * name on disk, a path moved from one root to another, and text with disallowed characters
 * replaced. The three cleaning methods share one scan that emits replaceWith once per run of
 * disallowed characters. CleanFileName and CleanPath also fold whitespace runs into single spaces;
 * they differ only in which characters they disallow.
 */
using WelmeLio.Core.Text.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelmeLio.Core.IO.Extentions
{
	public static class StringExtentions
	{
		#region Public Methods

		/// <summary>
		/// A null size gives "-"; any value is passed to the long overload.
		/// </summary>
		public static string SizeDescription(this long? lnSize)
		{
			if(lnSize.HasValue)
			{
				return SizeDescription(lnSize.Value);
			}
			return "-";
		}
		/// <summary>
		/// Each tier divides by 1024, 1024² or 1024³ and shows up to two decimals in the current
		/// culture. For example, 1536 gives "1.5 KB" and 1024 gives "1 KB".
		/// </summary>
		public static string SizeDescription(this long lnSize)
		{
			if (lnSize < 1024) { return string.Format("{0} bytes", lnSize); }
			else if (lnSize < 1048576) { return string.Format("{0:#.##} KB", lnSize / 1024f); }
			else if (lnSize < 1073741824) { return string.Format("{0:#.##} MB", lnSize / 1048576f); }
			else { return string.Format("{0:#.##} GB", lnSize / 1073741824f); }
		}

		#region GetNextAvailableFileName

		public static string GetNextAvailableFileName(this string strFilePath) { return GetNextAvailableFileName(Path.GetDirectoryName(strFilePath), Path.GetFileName(strFilePath)); }
		/// <summary>
		/// Trailing separators are trimmed so exactly one is inserted. On a clash the counter
		/// starts at 2 with no padding: if "C:\d\a.txt" exists, the result is "C:\d\a (2).txt". The
		/// result is a full path, and it was free only when File.Exists checked it.
		/// </summary>
		public static string GetNextAvailableFileName(this string strDirectory, string strFileName)
		{
			string strTest;
			string strPre = Path.GetFileNameWithoutExtension(strFileName);
			string strPost = Path.GetExtension(strFileName);
			int intAppend = 1;

			strDirectory = strDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			strTest = strDirectory + Path.DirectorySeparatorChar + strPre + strPost;
			while (File.Exists(strTest))
			{
				intAppend++;
				strTest = string.Format("{0}{1}{2} ({3}){4}", strDirectory, Path.DirectorySeparatorChar, strPre, intAppend, strPost);
			}
			return strTest;
		}

		#endregion

		#region GetNextAvailableDirectoryName

		public static string GetNextAvailableDirectoryName(this string strDirectoryPath) { return GetNextAvailableDirectoryName(Path.GetDirectoryName(strDirectoryPath), Path.GetFileName(strDirectoryPath)); }
		/// <summary>
		/// Uses the same scheme, checked with Directory.Exists. Because the name is split with the
		/// extension helpers, "v1.0" becomes "v1 (2).0".
		/// </summary>
		public static string GetNextAvailableDirectoryName(this string strDirectory, string strDirectoryName)
		{
			string strTest;
			string strPre = Path.GetFileNameWithoutExtension(strDirectoryName);
			string strPost = Path.GetExtension(strDirectoryName);
			int intAppend = 1;

			strDirectory = strDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			strTest = strDirectory + Path.DirectorySeparatorChar + strPre + strPost;
			while (Directory.Exists(strTest))
			{
				intAppend++;
				strTest = string.Format("{0}{1}{2} ({3}){4}", strDirectory, Path.DirectorySeparatorChar, strPre, intAppend, strPost);
			}
			return strTest;
		}

		#endregion

		/// <summary>
		/// The old root is matched case-insensitively at the start of the name and swapped for the
		/// new root. For example, "C:\Old\a.txt" with roots "C:\Old\" and "D:\New" trims to
		/// "C:\Old" (6 chars) and gives "D:\New" + "\a.txt". A non-matching, null or empty name
		/// yields an empty string.
		/// </summary>
		public static string ReRootFileName(this string strFileName, string strOldDirRoot, string strNewDirRoot)
		{
			if (string.IsNullOrEmpty(strFileName))
			{
				return string.Empty;
			}
			else
			{
				strOldDirRoot = strOldDirRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				strNewDirRoot = strNewDirRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

				int intLen = System.Math.Min(strOldDirRoot.Length, strFileName.Length);
				if (string.Compare(strFileName, 0, strOldDirRoot, 0, intLen, System.StringComparison.OrdinalIgnoreCase) == 0)
				{
					return strNewDirRoot + strFileName.Substring(intLen, strFileName.Length - intLen);
				}
				else { return string.Empty; }
			}
		}

		/// <summary>
		/// inReplace makes a run of disallowed characters produce one replacement, so "a&lt;&gt;b"
		/// with "_" gives "a_b". Whitespace is copied unchanged.
		/// </summary>
		public static string CleanFileNameEdit(this string strFileName, string replaceWith)
		{
			if (string.IsNullOrEmpty(strFileName))
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder();
			HashSet<char> invalidFileNameChars = new HashSet<char>(Path.GetInvalidFileNameChars());
			bool inReplace = false;

			// Adds the separators and reserved characters explicitly, so they are replaced
			// whatever GetInvalidFileNameChars returns on this platform.
			invalidFileNameChars.UnionWith(@"\/:*?<>|");

			foreach (char c in strFileName)
			{
				if (invalidFileNameChars.Contains(c))
				{
					if (!inReplace)
						sb.Append(replaceWith);
					inReplace = true;
				}
				else
				{
					sb.Append(c);
					inReplace = false;
				}
			}
			return sb.ToString();
		}
		public static string CleanFileName(this string strFileName, string replaceWith)
		{
			if (string.IsNullOrEmpty(strFileName))
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder();
			HashSet<char> invalidFileNameChars = new HashSet<char>(Path.GetInvalidFileNameChars());
			// inSpace starts true, so leading whitespace is dropped.
			bool inReplace = false, inSpace = true;

			invalidFileNameChars.UnionWith(@"\/:*?<>|");

			foreach (char c in strFileName)
			{
				if (invalidFileNameChars.Contains(c))
				{
					if (!inReplace)
						sb.Append(replaceWith);
					inReplace = true;
					// inSpace follows what the builder now ends with, so a space after the
					// replacement is not doubled when the output already ends in whitespace.
					inSpace = sb.EndsWithAny(char.IsWhiteSpace);
				}
				else if (char.IsWhiteSpace(c))
				{
					if (!inSpace)
						sb.Append(" ");
					inReplace = false;
					inSpace = true;
				}
				else
				{
					sb.Append(c);
					inReplace = false;
					inSpace = false;
				}
			}
			// Example: "  a  b??c " with "_" builds "a b_c " before RTrim.
			sb.RTrim();
			return sb.ToString();
		}
		public static string CleanPath(this string strFileName, string replaceWith)
		{
			if (string.IsNullOrEmpty(strFileName))
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder();
			// Starts from the invalid path characters, so \ and / survive as separators. The added
			// ":" also replaces a drive-letter colon: "C:\x" becomes "C_\x" with "_".
			HashSet<char> invalidFileNameChars = new HashSet<char>(Path.GetInvalidPathChars());
			bool inReplace = false, inSpace = true;

			invalidFileNameChars.UnionWith(@":*?<>|");

			foreach (char c in strFileName)
			{
				if (invalidFileNameChars.Contains(c))
				{
					if (!inReplace)
						sb.Append(replaceWith);
					inReplace = true;
					inSpace = sb.EndsWithAny(char.IsWhiteSpace);
				}
				else if (char.IsWhiteSpace(c))
				{
					if (!inSpace)
						sb.Append(" ");
					inReplace = false;
					inSpace = true;
				}
				else
				{
					sb.Append(c);
					inReplace = false;
					inSpace = false;
				}
			}
			sb.RTrim();
			return sb.ToString();
		}
		#endregion
	}
}
