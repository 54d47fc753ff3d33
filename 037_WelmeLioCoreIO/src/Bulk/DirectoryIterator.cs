using System;
using System.Collections.Generic;
using System.IO;

using WelmeLio.Core.IO.FileSystem.DeviceFilter;

namespace WelmeLio.Core.IO.Bulk
{
	/// <summary>
	/// Walks a directory on disk and yields the entries whose names match a wildcard pattern,
	/// optionally going down into every sub directory.
	/// </summary>
	public class DirectoryIterator
	{
		/// <summary>
		/// Which kinds of entry Execute yields.
		/// </summary>
		[Flags]
		public enum FileType
		{
			File		= 0x01,
			Directory	= 0x02,
			Everything	= File | Directory
		}

		/// <summary>
		/// One entry found; Name is its full path.
		/// </summary>
		public class Iteration
		{
			internal Iteration( string strName, bool bDirectory ) {
				Name		= strName;
				IsDirectory	= bDirectory;
			}

			public string Name { get; }

			public bool IsDirectory { get; }
		}

		/// <summary>
		/// Entries of strPath matching strPattern ("*.htm*", "*" for all), files before the
		/// directories of each level. Sub directories are searched whether or not their own names
		/// match.
		/// </summary>
		public IEnumerable<Iteration> Execute( string strPath, FileType fileType, string strPattern, bool bSubDirectories ) {
			Filter filter = new Filter( string.IsNullOrEmpty( strPattern ) ? "*" : strPattern );
			Stack<string> stackDirectories = new Stack<string>();
			stackDirectories.Push( strPath );

			while ( stackDirectories.Count > 0 ) {
				string strDirectory = stackDirectories.Pop();

				if ( ( fileType & FileType.File ) != 0 ) {
					foreach ( string strFile in System.IO.Directory.GetFiles( strDirectory ) ) {
						if ( filter.IsMatch( Path.GetFileName( strFile ) ) )
							yield return new Iteration( strFile, false );
					}
				}

				string[] astrSubDirectories = System.IO.Directory.GetDirectories( strDirectory );

				if ( ( fileType & FileType.Directory ) != 0 ) {
					foreach ( string strSub in astrSubDirectories ) {
						if ( filter.IsMatch( Path.GetFileName( strSub ) ) )
							yield return new Iteration( strSub, true );
					}
				}

				if ( bSubDirectories ) {
					// Pushed in reverse so they are walked in the order the file system lists them.
					for ( int intIndex = astrSubDirectories.Length - 1; intIndex >= 0; intIndex-- )
						stackDirectories.Push( astrSubDirectories[intIndex] );
				}
			}
		}
	}
}
