using System.IO;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// ResultBinary deals with taking the binary output of a web fetch
	/// </summary>
	public class ResultBinary : Result
	{
		private MemoryStream			_msBuffer			= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ResultBinary ( )
		{
			_msBuffer = new MemoryStream ();
		}

		/// <summary>
		/// Disposes off resource
		/// </summary>
		protected override void Dispose ( bool bDisposing )
		{
			//Dispose
			if ( bDisposing )
				CloseBuffer ();

			//Call base
			base.Dispose ( bDisposing );
		}

		/// <summary>
		/// Gets the data stream
		/// </summary>
		public MemoryStream Data
		{
			get	{ return ( _msBuffer ); }
		}

		/// <summary>
		/// Detachs the memory stream from the results
		/// </summary>
		public MemoryStream DetatchStream ()
		{
			MemoryStream msReturn = _msBuffer;

			//Detach
			if ( _msBuffer != null )
			{
				// The stream is rewound before being handed over, and from then on the caller owns
				// it; later appends are ignored because the buffer is null.
				_msBuffer.Seek ( 0, SeekOrigin.Begin );
				_msBuffer = null;
			}

			return ( msReturn );
		}

		/// <summary>
		/// Resets the stream
		/// </summary>
		public void ResetStream ()
		{
			if ( _msBuffer != null )
				_msBuffer.Seek ( 0, SeekOrigin.Begin );
		}

		/// <summary>
		/// Appends download data to output
		/// </summary>
		internal override void AppendData ( byte[] abReadBuffer, int nRead )
		{
			// Data that arrives after an error or dispose is dropped because the buffer has been
			// cleared.
			if ( _msBuffer != null )
				_msBuffer.Write ( abReadBuffer, 0, nRead );
		}

		/// <summary>
		/// Download has completed successfullty
		/// </summary>
		internal override void DownloadComplete ()
		{
			// Rewound so that a reader of Data starts at the first byte.
			if ( _msBuffer != null )
				_msBuffer.Seek ( 0, SeekOrigin.Begin );
		}

		/// <summary>
		/// Download has completed with error
		/// </summary>
		internal override void DownloadErrored ()
		{
			CloseBuffer ();
		}

		/// <summary>
		/// Closes and cleans the buffer
		/// </summary>
		private void CloseBuffer ()
		{
			if ( _msBuffer != null )
			{
				_msBuffer.Close ();
				_msBuffer = null;
			}
		}
	}
}
