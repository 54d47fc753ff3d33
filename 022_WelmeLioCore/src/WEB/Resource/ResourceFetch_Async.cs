using System;
using System.IO;
using System.Net;
using System.Threading;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// ResourceFetch_Async deals with the request process to download a HTML document
	/// </summary>
	public class ResourceFetch_Async
	{
		// Private vars
		private readonly object		_objLock				= new object ();

		private string				_strProxyLocation		= string.Empty;
		private bool				_bProxyBypassLocal		= true;
		private WebProxy			_wpProxy				= null;

		private int				_nTimeOut				= 60;
		private FetchState		_fsCurrent				= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ResourceFetch_Async ( int nTimeOut )
		{
			_nTimeOut = nTimeOut;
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
		/// Downloads target web page
		/// </summary>
		public Result Fetch ( string strURL, Result resPage )
		{
			try
			{
				//Get proxy
				CheckProxy ();

				//Load data
				lock ( _objLock )
				{
					// Built under the lock so a concurrent Abort sees either no state or a
					// complete one; a bad URL throws from the FetchState constructor.
					_fsCurrent = new FetchState ( strURL, resPage );
					if ( _wpProxy != null )
						_fsCurrent.Proxy = _wpProxy;
				}

				//Fetch Data
				_fsCurrent.FetchData ( _nTimeOut );
			}
			finally
			{
				//Clear fetch
				lock ( _objLock )
					_fsCurrent = null;
			}

			return ( resPage );
		}

		/// <summary>
		/// Aborts the current access
		/// </summary>
		public void Abort ()
		{
			lock ( _objLock )
			{
				// Abort reaches only the fetch that is in progress; once Fetch has returned,
				// _fsCurrent is null and nothing happens.
				if ( _fsCurrent != null )
					_fsCurrent.Abort ();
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
				try
				{
					Uri uriProxy = new Uri ( _strProxyLocation );
					_wpProxy = new WebProxy ( uriProxy );
					_wpProxy.Credentials = CredentialCache.DefaultCredentials;
					_wpProxy.BypassProxyOnLocal = _bProxyBypassLocal;
				}
				catch ( Exception expError )
				{
					System.Diagnostics.Debug.WriteLine ( string.Format ( "WebPageFetch - Error Setting WebProxy - {0}", expError ) );
				}
			}
		}

		/// <summary>
		/// Class for fetching web page
		/// </summary>
		internal class FetchState
		{
			private const int			BUFFER_SIZE						= 1024;

			#region Private Var

			private Uri						_uriFetch					= null;
			private Result						_resPage					= null;
			private WebProxy					_wpProxy					= null;
			private HttpWebRequest				_hwrRequest					= null;
			private HttpWebResponse				_hwrResponse				= null;
			private Stream						_stmResponse				= null;
			private byte[]						_abReadBuffer				= null;
			private Exception					_expError					= null;
			private bool						_bComplete					= false;
			private AsyncCallback				_acbGetResponse				= null;
			private AsyncCallback				_acbRead					= null;
			private object						_objLock					= new object ();
			#endregion

			/// <summary>
			/// Constructor
			/// </summary>
			public FetchState ( string strURL, Result resPage )
			{
				_resPage = resPage;
				_uriFetch = new Uri ( strURL );
				_acbGetResponse = new AsyncCallback ( GetResponseCallback );
				_acbRead = new AsyncCallback ( ReadCallBack );
			}

			#region Properties

			/// <summary>
			/// gets the URL of the object
			/// </summary>
			public Uri URL
			{
				get	{ return ( _uriFetch ); }
			}

			/// <summary>
			/// Gets or sets the proxy 
			/// </summary>
			public WebProxy Proxy
			{
				get	
				{
					WebProxy proxyReturn;

					lock ( _objLock )
						proxyReturn = _wpProxy;

					return ( proxyReturn ); 
				}
				set
				{
					lock ( _objLock )
						_wpProxy = value;
				}
			}

			/// <summary>
			/// returns the error (if any)
			/// </summary>
			public Exception Error
			{
				get	{ return ( _expError ); }
			}

			#endregion

			#region Main Fetch Process

			/// <summary>
			/// Fetch data from URL (blocking call); it fails once nTimeOut seconds pass with no data
			/// </summary>
			public void FetchData ( int nTimeOut )
			{
				BeginWEBRequest ();

				//Wait for completion
				lock ( _objLock )
				{
					//Wait until operation has completed; each read pulses, so the wait restarts
					while ( !_bComplete )
						if ( !Monitor.Wait ( _objLock, nTimeOut * 1000 ) && !_bComplete )
							CompleteOperation ( new WebException ( "The operation has timed out", WebExceptionStatus.Timeout ) );

					//Check for error
					if ( _expError == null )
						_resPage.DownloadComplete ();
					else
						throw ( _expError );
				}
			}

			/// <summary>
			/// Aborts the fetch
			/// </summary>
			public void Abort ()
			{
				// The result is disposed outside the lock, so a callback already running may still
				// append to it while it is being disposed.
				_resPage.Dispose ();
				lock ( _objLock )
					CompleteOperation ( new Exception ( "Request aborted." ) );
			}

			/// <summary>
			/// Begins the process of grabbing the HTML document
			/// This process uses an Async start point but blocks on fetch becuase the 
			/// internal callback chain will announce completion.
			/// The ASync mode is because no *Sync mode is provided.
			/// </summary>
			private void BeginWEBRequest ()
			{
				lock ( _objLock )
				{
					try
					{
						//Clear completed
						_bComplete = false;

						//Craete request object
						_hwrRequest = ( HttpWebRequest ) HttpWebRequest.Create ( _uriFetch );
						if ( _wpProxy != null )
							_hwrRequest.Proxy = _wpProxy;
						_hwrRequest.Credentials = CredentialCache.DefaultCredentials;
						_hwrRequest.AllowAutoRedirect = true;
						_hwrRequest.MaximumAutomaticRedirections = 4;
						_hwrRequest.MaximumResponseHeadersLength = 4;

						//Begin
						_hwrRequest.BeginGetResponse ( _acbGetResponse, this );
					}
					catch ( Exception expError )
					{
						CompleteOperation ( expError );
					}
				}
			}

			/// <summary>
			/// Callback when fetch has a response
			/// </summary>
			private void GetResponseCallback ( IAsyncResult asyncResult )
			{
				lock ( _objLock )
				{
					// Callbacks whose state is some other object are ignored.
					if ( this == asyncResult.AsyncState )
					{
						try
						{
							//Complete
							_hwrResponse = ( HttpWebResponse ) _hwrRequest.EndGetResponse ( asyncResult );
							_resPage.ResponseURL = _hwrResponse.ResponseUri.AbsoluteUri;
							_stmResponse = _hwrResponse.GetResponseStream ();

							//Allocate stream
							_abReadBuffer = new byte[BUFFER_SIZE];
							// Each read starts the next one from its callback, so at any time at
							// most one read is pending on the shared buffer.
							_stmResponse.BeginRead ( _abReadBuffer, 0, BUFFER_SIZE, _acbRead, this );
						}
						catch ( Exception expError )
						{
							CompleteOperation ( expError );
						}
					}
				}
			}

			/// <summary>
			/// Reads contents of web page in async mode.
			/// </summary>
			private void ReadCallBack ( IAsyncResult asyncResult )
			{
				int					nRead								= 0;

				lock ( _objLock )
				{
					if ( this == asyncResult.AsyncState )
					{
						try
						{
							//Get end result from stream
							nRead = _stmResponse.EndRead ( asyncResult );

							//Check whether data is left a
							if ( nRead > 0 )
							{
								//Append data
								_resPage.AppendData ( _abReadBuffer, nRead );
								Monitor.Pulse ( _objLock );

								//Continue reading
								_stmResponse.BeginRead ( _abReadBuffer, 0, BUFFER_SIZE, _acbRead, this );
							}
							else
							{
								//Complete
								CompleteOperation ( null );
							}
						}
						catch ( Exception expError )
						{
							CompleteOperation ( expError );
						}
					}
				}
			}

			/// <summary>
			/// Completes the process of reading the HTML document 
			/// Completes working of process cleanly.
			/// </summary>
			private void CompleteOperation ( Exception expError )
			{
				//Close items down
				if ( _stmResponse != null )
				{
					// Streams and responses are closed only on success; on error or abort the
					// references are just dropped, and the request abort below releases them.
					if ( expError == null )
						_stmResponse.Close ();
					_stmResponse = null;
				}
				if ( _hwrResponse != null )
				{
					if ( expError == null )
						_hwrResponse.Close ();
					_hwrResponse = null;
				}
				if ( _hwrRequest != null )
				{
					_hwrRequest.Abort ();
					_hwrRequest = null;
				}

				//Clear objects
				_uriFetch = null;
				_abReadBuffer = null;

				//Complete
				if ( _expError == null )
					_expError = expError;
				// This method must be called with _objLock held; the Pulse below throws otherwise.
				_bComplete = true;

				//Pulse all
				Monitor.Pulse ( _objLock );
			}

			#endregion
		}
	}
}
