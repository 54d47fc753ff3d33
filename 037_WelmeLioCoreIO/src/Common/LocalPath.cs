namespace WelmeLio.Core.IO.Common {
	/// <summary>
	/// Separators of local file paths, both slash kinds.
	/// </summary>
	public static class LocalPath {
		public static readonly char[] DirSeps = { '\\', '/' };
	}
}
