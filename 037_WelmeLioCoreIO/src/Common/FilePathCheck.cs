/*
 * Mostly extension methods that test a path string against the file system before a new, save or
 * load operation, or pick a usable fallback when it fails. Every method catches exceptions from
 * the path and file APIs, so a malformed or inaccessible path gives the same false, empty or
 * default result as a missing one.
 */
namespace WelmeLio.Core.IO.Common {
	using System;
	using System.IO;

	public static class FilePathCheck {
		/// <summary>
		/// True only when nothing exists at the path yet and its parent directory does; e.g.
		/// C:\data\new.txt passes when C:\data exists and new.txt does not.
		/// </summary>
		public static bool IsValidNewLocation(this string strPath) {
			if (string.IsNullOrEmpty(strPath))
				return false;
			try {
				if (Directory.Exists(strPath))
					return false;
				if (File.Exists(strPath))
					return false;
				strPath = Path.GetDirectoryName(strPath);
				return Directory.Exists(strPath);
			} catch (Exception) {
				/* No Trace */
			}
			return false;
		}

		/// <summary>
		/// Unlike IsValidNewLocation, an existing file is accepted, so overwriting counts as a
		/// valid save; an existing directory still fails.
		/// </summary>
		public static bool IsValidSaveLocation(this string strPath) {
			if (string.IsNullOrEmpty(strPath))
				return false;
			try {
				if (Directory.Exists(strPath))
					return false;
				if (File.Exists(strPath))
					return true;
				strPath = Path.GetDirectoryName(strPath);
				return Directory.Exists(strPath);
			} catch (Exception) {
				/* No Trace */
			}
			return false;
		}

		public static bool IsValidLoadLocation(this string strPath) {
			if (string.IsNullOrEmpty(strPath))
				return false;
			try {
				if (File.Exists(strPath))
					return true;
			} catch (Exception) {
				/* No Trace */
			}
			return false;
		}

		/// <summary>
		/// Returns the path itself when it names an existing file or directory, else its parent
		/// directory if that exists, else strDefault.
		/// </summary>
		public static string ValidFileOrDirectory(this string strPath, string strDefault) {
			if (string.IsNullOrEmpty(strPath))
				return strDefault;
			try {
				if (Directory.Exists(strPath))
					return strPath;
				if (File.Exists(strPath))
					return strPath;
				strPath = Path.GetDirectoryName(strPath);
				if (Directory.Exists(strPath))
					return strPath;
				return strDefault;
			} catch (Exception) {
				/* No Trace */
			}
			return strDefault;
		}

		public static string ValidFileName(this string strPath) {
			if (string.IsNullOrEmpty(strPath))
				return string.Empty;
			try {
				if (File.Exists(strPath))
					return Path.GetFileName(strPath);
			} catch (Exception) {
				/* No Trace */
			}
			return string.Empty;
		}

		/// <summary>
		/// Falls back from the path, to its parent directory, to strDefault, and returns an empty
		/// string when none exists; the default has its own try, so a failure on the path doesn't
		/// skip it.
		/// </summary>
		public static string CheckDirectory(this string strPath, string strDefault) {
			try {
				if (Directory.Exists(strPath))
					return strPath;
				strPath = Path.GetDirectoryName(strPath);
				if (Directory.Exists(strPath))
					return strPath;
			} catch (Exception) {
				/* No Trace */
			}
			try {
				if (!string.IsNullOrEmpty(strDefault) && Directory.Exists(strDefault))
					return strDefault;
			} catch (Exception) {
				/* No Trace */
			}
			return string.Empty;
		}

		/// <summary>
		/// Same fallback chain as CheckDirectory, but it ends at the user's Personal folder instead
		/// of an empty string.
		/// </summary>
		public static string ValidDirectory(this string strPath, string strDefault) {
			try {
				if (Directory.Exists(strPath))
					return strPath;
				strPath = Path.GetDirectoryName(strPath);
				if (Directory.Exists(strPath))
					return strPath;
			} catch (Exception) {
				/* No Trace */
			}
			try {
				if (!string.IsNullOrEmpty(strDefault) && Directory.Exists(strDefault))
					return strDefault;
			} catch (Exception) {
				/* No Trace */
			}
			return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		/// <summary>
		/// Probes by creating a randomly named file opened with DeleteOnClose, so the probe is
		/// removed when the stream is disposed; any failure to create it reads as not writable.
		/// </summary>
		public static bool IsDirectoryWritable(string dirPath) {
			if (string.IsNullOrEmpty(dirPath))
				return false;
			if (!Directory.Exists(dirPath))
				return false;
			try {
				using (FileStream fs = new FileStream(Path.Combine(dirPath, Path.GetRandomFileName()), FileMode.Create, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose)) {
					return true;
				}
			} catch {
			}
			return false;
		}

		/// <summary>
		/// Path.ChangeExtension replaces any existing extension, so report.txt with xml gives
		/// report.xml; on an exception the input comes back unchanged.
		/// </summary>
		public static string EnsureExtension(this string strPath, string extension) {
			try {
				return Path.ChangeExtension(strPath, extension);
			} catch (Exception) {
				/* No Trace */
			}
			return strPath;
		}
	}
}
