using System;
using System.Diagnostics;
using System.IO;
using System.Net;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// ResourceFetch deals with requesting the resource data
	/// </summary>
	public class ResourceFetch
	{
		private readonly object					_objLock				= new object ();
		private readonly IMonitor				_monitor				= null;

		private bool							_bIncludeHeaders		= false;

		private string							_strProxyLocation		= string.Empty;
		private bool							_bProxyBypassLocal		= true;
		private WebProxy						_wpProxy				= null;

		private int								_nTimeOut				= 20;
		private HttpWebRequest					_hwrRequest				= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ResourceFetch ( )
		{
			_monitor = null;
		}

		/// <summary>
		/// Constructor (w/monitor)
		/// </summary>
		public ResourceFetch ( IMonitor monitor )
		{
            _monitor = monitor;
		}

		/// <summary>
		/// Sets or Gets whether the response headers are stored or ignored
		/// </summary>
		public bool IncludeHeaders
		{
			set	{ _bIncludeHeaders = value; }
			get	{ return ( _bIncludeHeaders ); }
		}

		/// <summary>
		/// Sets or Gets the proxy location
		/// </summary>
		public string ProxyLocation
		{
			set	
			{ 
				if ( _strProxyLocation != value )
				{
					_wpProxy = null;
					_strProxyLocation = value;
				}
			}
			get	{ return ( _strProxyLocation ); }
		}

		/// <summary>
		/// Sets or Gets whether the proxy bypasses the Local
		/// </summary>
		public bool ProxyBypassLocal
		{
			set	
			{ 
				if ( _bProxyBypassLocal != value )
				{
					_wpProxy = null;
					_bProxyBypassLocal = value; 
				}
			}
			get	{ return ( _bProxyBypassLocal ); }
		}

		/// <summary>
		/// Sets or Gets the web timeout
		/// </summary>
		public int TimeOut
		{
			set 
			{ 
				if ( _nTimeOut != value )
				{
					//Modify time
					_nTimeOut = value;
				}
			}
			get	{ return ( _nTimeOut ); }
		}

		/// <summary>
		/// Downloads target resource
		/// </summary>
		public void Fetch ( string strURL, Result resPage )
		{
			try
			{
				Uri uriFetch = URLHelper.ParseURL ( strURL );
				// RequestURL holds the parsed address, while ResponseURL takes the final one after
				// any redirects.
				resPage.RequestURL = uriFetch.AbsoluteUri;

				// Get proxy
				CheckProxy ();

				// Make connection
				lock ( _objLock )
				{
					// Craete request object
					_hwrRequest = ( HttpWebRequest ) HttpWebRequest.Create ( uriFetch );
					if ( _wpProxy != null )
						_hwrRequest.Proxy = _wpProxy;
					_hwrRequest.Credentials = CredentialCache.DefaultCredentials;
					_hwrRequest.AllowAutoRedirect = true;
					_hwrRequest.Timeout = _nTimeOut * 1000;
					_hwrRequest.ReadWriteTimeout = _nTimeOut * 1000;
					_hwrRequest.MaximumAutomaticRedirections = 4;
					// In kilobytes, so about 4 KB of headers; redirects are capped at 4 hops.
					_hwrRequest.MaximumResponseHeadersLength = 4;
				}

				// Get response
				using ( HttpWebResponse hwrResponse = ( HttpWebResponse ) _hwrRequest.GetResponse () )
				{
					// Get length
					int nBytesTransffered = 0;
					byte[] byBuffer = new byte[1024];
					resPage.ResponseURL = hwrResponse.ResponseUri.AbsoluteUri;
					// The monitor is initialised only when the length is known; ContentLength is
					// -1 when the server sends none, and the cast to int would overflow for bodies
					// of 2 GB or more.
					if ( ( _monitor != null ) && ( hwrResponse.ContentLength > 0 ) )
						_monitor.Initialise ( ( int ) hwrResponse.ContentLength );

					// Set headers
					if ( _bIncludeHeaders )
						resPage.UpdateHeaders ( hwrResponse.Headers );

					// Read response
					using ( Stream stmResponse = hwrResponse.GetResponseStream () )
					{
						if ( stmResponse != null )
						{
							int nBytesRead = stmResponse.Read ( byBuffer, 0, byBuffer.Length );
							while ( nBytesRead > 0 )
							{
								nBytesTransffered += nBytesRead;
								if ( _monitor != null )
								{
									//Update progress
									_monitor.UpdateProgress ( nBytesTransffered );

									// Cancel Check
									if ( !_monitor.Running )
										break;
								}

								resPage.AppendData ( byBuffer, nBytesRead );
								nBytesRead = stmResponse.Read ( byBuffer, 0, byBuffer.Length );
							}
						}
					}
				}

				//Do page work
				resPage.DownloadComplete ();
			}
			catch
			{
				// The result is told first so that it can discard its partial output, and the
				// exception is then rethrown unchanged.
				resPage.DownloadErrored ();
				throw;
			}
			finally
			{
				// Cleared on every path so that Abort has no effect once Fetch has returned.
				lock ( _objLock )
					_hwrRequest = null;
			}
		}

		/// <summary>
		/// Aborts the current access
		/// </summary>
		public void Abort ()
		{
			lock ( _objLock )
			{
				if ( _hwrRequest != null )
					_hwrRequest.Abort ();
			}
		}

		/// <summary>
		/// Checks whether the proxy location has been set
		/// </summary>
		private void CheckProxy ()
		{
			if ( ( _strProxyLocation.Length > 0 ) && ( _wpProxy == null ) )
			{
				//Proxy has been set.
				Uri uriProxy;
				try
				{
					uriProxy = new Uri ( _strProxyLocation );
					_wpProxy = new WebProxy ( uriProxy );
					_wpProxy.Credentials = CredentialCache.DefaultCredentials;
					_wpProxy.BypassProxyOnLocal = _bProxyBypassLocal;
				}
				catch ( Exception expError )
				{
					Debug.WriteLine ( string.Format ( "WebPageFetch - Error Setting WebProxy - {0}", expError ) );
				}
			}
		}
	}
}
