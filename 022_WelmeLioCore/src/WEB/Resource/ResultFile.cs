using System.IO;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// ResultFile deals with writing the web page request to a file
	/// </summary>
	public class ResultFile : Result
	{
		private readonly string			_strFileName			= string.Empty;
		private FileStream				_fsOutput				= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ResultFile ( string strFileName )
		{
			_strFileName = strFileName;
		}

		/// <summary>
		/// Disposes off resource
		/// </summary>
		protected override void Dispose ( bool bDisposing )
		{
			//Dispose
			if ( bDisposing )
				CloseFile ();

			//Call base
			base.Dispose ( bDisposing );
		}

		/// <summary>
		/// Gets the output file name
		/// </summary>
		public string FileName
		{
			get	{ return ( _strFileName ); }
		}

		/// <summary>
		/// Appends download data to output
		/// </summary>
		internal override void AppendData ( byte[] abReadBuffer, int nRead )
		{
			//Create file if required
			if ( _fsOutput == null )
				_fsOutput = new FileStream ( _strFileName, FileMode.Create, FileAccess.Write, FileShare.Read );
			//Writes data
			_fsOutput.Write ( abReadBuffer, 0, nRead );
		}

		/// <summary>
		/// Download has completed successfullty
		/// </summary>
		internal override void DownloadComplete ()
		{
			CloseFile ();
		}

		/// <summary>
		/// Download has completed with error
		/// </summary>
		internal override void DownloadErrored ()
		{
			CloseFile ();
			// The file is deleted even if it was never created by this download, so an existing
			// file of the same name is removed.
			File.Delete ( _strFileName );
		}

		/// <summary>
		/// Closes and cleans the file resource
		/// </summary>
		private void CloseFile ()
		{
			if ( _fsOutput != null )
			{
				_fsOutput.Close ();
				_fsOutput = null;
			}
		}
	}
}
