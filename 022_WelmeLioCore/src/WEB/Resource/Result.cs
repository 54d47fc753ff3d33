using System;
using System.Net;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// Result is the base of a web fetch target: it records the addresses and headers and receives
	/// the downloaded data.
	/// </summary>
	public abstract class Result : IDisposable
	{
		private string					_strRequestURL		= string.Empty;
		private string					_strResponseURL		= string.Empty;
		private WebHeaderCollection		_whcHeaders			= null;
		private bool					_bDisposed			= false;

		/// <summary>
		/// Disposes off resource
		/// </summary>
		public void Dispose ()
		{
			Dispose ( true );
			GC.SuppressFinalize ( this );
		}

		/// <summary>
		/// Disposes off resource
		/// </summary>
		protected virtual void Dispose ( bool bDisposing )
		{
			_bDisposed = true;
		}

		/// <summary>
		/// Gets whether the result has been disposed
		/// </summary>
		protected bool Disposed
		{
			get	{ return ( _bDisposed ); }
		}

		/// <summary>
		/// Gets or sets the address requested
		/// </summary>
		public string RequestURL
		{
			get	{ return ( _strRequestURL ); }
			set	{ _strRequestURL = value; }
		}

		/// <summary>
		/// Gets or sets the address the response came from
		/// </summary>
		public string ResponseURL
		{
			get	{ return ( _strResponseURL ); }
			set	{ _strResponseURL = value; }
		}

		/// <summary>
		/// Gets the response headers, null unless they were included
		/// </summary>
		public WebHeaderCollection Headers
		{
			get	{ return ( _whcHeaders ); }
		}

		/// <summary>
		/// Stores the response headers
		/// </summary>
		internal void UpdateHeaders ( WebHeaderCollection whcHeaders )
		{
			_whcHeaders = whcHeaders;
		}

		/// <summary>
		/// Appends download data to output
		/// </summary>
		internal abstract void AppendData ( byte[] abReadBuffer, int nRead );

		/// <summary>
		/// Download has completed successfullty
		/// </summary>
		internal abstract void DownloadComplete ();

		/// <summary>
		/// Download has completed with error
		/// </summary>
		internal abstract void DownloadErrored ();
	}
}
