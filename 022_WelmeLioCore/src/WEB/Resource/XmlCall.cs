/*
 * Sends a request object as XML in an HTTP POST and either deserializes the reply into a typed
 * object or copies the raw reply bytes into a caller's stream. Both calls build one request and
 * store it in _hwrRequest under _objLock, so Abort on another thread can cancel the live call. The
 * proxy is built lazily by CheckProxy and cached until ProxyLocation or ProxyBypassLocal change.
 * Any failure is rethrown as XmlCallException, with the serialized request text in its message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

using WelmeLio.Core.Common;
using WelmeLio.Core.WEB.Excpetions;

namespace WelmeLio.Core.WEB.Resource
{
	/// <summary>
	/// XmlCall handles the XML HTTP call
	/// </summary>
	public class XmlCall
	{
		/// <summary>
		/// Guards _hwrRequest, which is shared between the calling thread and Abort.
		/// </summary>
		private readonly object		_objLock				= new object ();

		private string				_strProxyLocation		= string.Empty;
		private bool				_bProxyBypassLocal		= true;
		/// <summary>
		/// Cached proxy built from the two fields above; null means none is built yet or none is
		/// set.
		/// </summary>
		private WebProxy			_wpProxy				= null;

		/// <summary>
		/// Seconds, converted to milliseconds for each request.
		/// </summary>
		private int					_nTimeOut				= 20;
		/// <summary>
		/// The request in flight, or null when no call is running.
		/// </summary>
		private HttpWebRequest		_hwrRequest				= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public XmlCall ( int nTimeOut )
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
					// Dropping the cached proxy makes the next call rebuild it from the new
					// location.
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
		/// Executes XML http call.
		/// </summary>
		/// <param name="strURL">Url location for web call.</param>
		/// <param name="tRequest">XML Request object</param>
		/// <returns>Object representing the XML output.</returns>
		public TReply Execute<TRequest, TReply> ( string strURL, TRequest tRequest )
		{
			TReply			aobjXML		= default ( TReply );

			try
			{
				Uri uriFetch = new Uri ( strURL );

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
					// Seconds become milliseconds, so the default of 20 gives 20000 ms for both
					// the whole response and each read or write.
					_hwrRequest.Timeout = _nTimeOut * 1000;
					_hwrRequest.ReadWriteTimeout = _nTimeOut * 1000;
					_hwrRequest.MaximumResponseHeadersLength = 4;
					_hwrRequest.ContentType = "text/xml";
					_hwrRequest.Method = "POST";
				}

				// Serialize and write request
				using ( Stream stmRequestOut = _hwrRequest.GetRequestStream () )
					XmlSerialization.SerializeXmlToStream<TRequest> ( tRequest, stmRequestOut );

				// Get response
				using ( HttpWebResponse hwrResponse = ( HttpWebResponse ) _hwrRequest.GetResponse () )
				{
					// Read response
					using ( Stream stmXmlResponse = hwrResponse.GetResponseStream () )
					{
						if ( stmXmlResponse != null )
						{
							using ( StreamReader srResponse = new StreamReader ( stmXmlResponse, Encoding.UTF8 ) )
							{
								string strXMLResponse = srResponse.ReadToEnd ();
								// An empty body or a null response stream leaves the result as
								// default(TReply), for example null for a class type.
								if ( !string.IsNullOrEmpty ( strXMLResponse ) )
									aobjXML = XmlSerialization.DeserializeXmlFromString<TReply> ( strXMLResponse );
							}
						}
					}
				}
			}
			catch ( Exception expError )
			{
				// The request is serialized again here so the exception message shows exactly what
				// was sent.
				StringBuilder sbErrorMessage = new StringBuilder ();
				string strRequestXML = XmlSerialization.SerializeXmlToString<TRequest> ( tRequest );

				sbErrorMessage.AppendLine ( "Xml Call error" );
				sbErrorMessage.AppendLine ( "Request:" );
				sbErrorMessage.AppendLine ( strRequestXML );
				throw new XmlCallException ( sbErrorMessage.ToString (), expError );
			}
			finally
			{
				// Clearing the request after success or failure means a later Abort does nothing.
				lock ( _objLock )
					_hwrRequest = null;
			}

			return ( aobjXML );
		}

		/// <summary>
		/// Executes and writes the output direct to a stream
		/// </summary>
		public int ExecuteToStream<TRequest> ( string strURL, TRequest tRequest, Stream streamOutput )
		{
			int nBytesCopied = 0;
			try
			{
				Uri uriFetch = new Uri ( strURL );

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
					_hwrRequest.Timeout = _nTimeOut * 1000;
					_hwrRequest.ReadWriteTimeout = _nTimeOut * 1000;
					_hwrRequest.MaximumResponseHeadersLength = 4;
					_hwrRequest.ContentType = "text/xml";
					_hwrRequest.Method = "POST";
				}

				// Serialize and write request
				using ( Stream stmRequestOut = _hwrRequest.GetRequestStream () )
					XmlSerialization.SerializeXmlToStream<TRequest> ( tRequest, stmRequestOut );


				// Get response
				using ( HttpWebResponse hwrResponse = ( HttpWebResponse ) _hwrRequest.GetResponse () )
				{
					// Read response
					using ( Stream stmXmlResponse = hwrResponse.GetResponseStream () )
					{
						if ( stmXmlResponse != null )
						{
							byte[] byBuffer = new byte[1024];
							int nBytesRead;

							// Copies in 1024-byte chunks until Read returns 0; a 2500-byte reply
							// is read as 1024, 1024 and 452, so the method returns 2500. The
							// output stream is neither rewound nor closed.
							nBytesRead = stmXmlResponse.Read ( byBuffer, 0, byBuffer.Length );
							while ( nBytesRead > 0 )
							{
								streamOutput.Write ( byBuffer, 0, nBytesRead );
								nBytesCopied += nBytesRead;
								nBytesRead = stmXmlResponse.Read ( byBuffer, 0, byBuffer.Length );
							}
						}
					}
				}
			}
			catch ( Exception expError )
			{
				StringBuilder sbErrorMessage = new StringBuilder ();
				string strRequestXML = XmlSerialization.SerializeXmlToString<TRequest> ( tRequest );

				sbErrorMessage.AppendLine ( "Xml Call error" );
				sbErrorMessage.AppendLine ( "Request:" );
				sbErrorMessage.AppendLine ( strRequestXML );
				throw new XmlCallException ( sbErrorMessage.ToString (), expError );
			}
			finally
			{
				lock ( _objLock )
					_hwrRequest = null;
			}

			return ( nBytesCopied );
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
			// Runs only when a location is set and no proxy is cached, so a valid proxy is built
			// once and reused.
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
					// A bad proxy location is only logged; _wpProxy stays null, so the call goes
					// out without this proxy and the build is tried again on the next call.
					Debug.WriteLine ( string.Format ( "XMLCall - Error Setting WebProxy - {0}", expError ) );
				}
			}
		}
	}
}
