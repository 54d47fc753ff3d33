using System.IO;

using WelmeLio.Core.IO.FileSystem.DeviceFilter;

namespace WelmeLio.Core.IO.Bulk
{
	/// <summary>
	/// Copies a directory tree, taking the files whose names pass the accept and reject filters.
	/// </summary>
	public class DirectoryOperator : FilterAcceptReject
	{
		/// <summary>
		/// When false, a file already at the target is left as it is.
		/// </summary>
		public bool OverWrite { get; set; } = true;

		public void CopyDirectory( string strSource, string strTarget ) {
			System.IO.Directory.CreateDirectory( strTarget );

			foreach ( string strFile in System.IO.Directory.GetFiles( strSource ) ) {
				string strName = Path.GetFileName( strFile );
				if ( !TestFile( strName ) )
					continue;

				string strDest = Path.Combine( strTarget, strName );
				if ( OverWrite || !System.IO.File.Exists( strDest ) )
					System.IO.File.Copy( strFile, strDest, OverWrite );
			}

			foreach ( string strSub in System.IO.Directory.GetDirectories( strSource ) )
				CopyDirectory( strSub, Path.Combine( strTarget, Path.GetFileName( strSub ) ) );
		}
	}
}
