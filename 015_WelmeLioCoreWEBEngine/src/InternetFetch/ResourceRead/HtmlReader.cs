using System;

using WelmeLio.Core.WEB.Location;

using WelmeLio.Core.WEB.Common.MIMETypes;
using MIME = WelmeLio.Core.WEB.Common.MIMETypes.MIMETypes;

using System.Net;
using System.IO;

using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead
{
	/// <summary>
	/// Performs a lookup against a resource
	/// </summary>
	internal abstract class HtmlReader : IResourceReader
	{
		/// <summary>
		/// Locl
		/// </summary>
		private readonly object _objLock = new object();
		/// <summary>
		/// Determine if the object is disposed
		/// </summary>
		private bool _bDisposed;

		/// <summary>
		/// The initial URL request
		/// </summary>
		private readonly string _strURL = string.Empty;
		/// <summary>
		/// The resource manager
		/// </summary>
		private ISiteResourceManager _resourceManager;
		/// <summary>
		/// The result URL
		/// </summary>
		private HttpStatusCode _statusCode = HttpStatusCode.NotFound;
		/// <summary>
		/// The response URL
		/// </summary>
		private string _strResponseURL = string.Empty;
		/// <summary>
		/// The content type reported
		/// </summary>
		private MIMEType _contentType;
		/// <summary>
		/// A content size
		/// </summary>
		private long _lngContentSize = -1;
		/// <summary>
		/// The web stream
		/// </summary>
		private HttpWebRequest _wrInProgress;
		/// <summary>
		/// The web response
		/// </summary>
		private HttpWebResponse _wrResult;

		/// <summary>
		/// Create a binary resource
		/// </summary>
		/// <param name="strURL"></param>
		protected HtmlReader(ISiteResourceManager resourceManager, string strURL)
		{
			// The URL is normalised through Url, so URL may differ in text from the string passed
			// in.
			Url url = new Url(strURL);

			_resourceManager = resourceManager;

			_strURL = url.ToString();
		}
		/// <summary>
		/// Free resources
		/// </summary>
		public void Dispose()
		{
			DisposeObject(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Free resources
		/// </summary>
		/// <param name="bDirectCall"></param>
		protected virtual void DisposeObject(bool bDirectCall)
		{
			if (!_bDisposed)
			{
				if (bDirectCall)
				{
					// The response is closed before the request is aborted, releasing the
					// connection first.
					if (_wrResult != null)
					{
						_wrResult.Close();
						_wrResult = null;
					}

					// Locked because OpenRequest creates and reads the request under the same
					// lock, so Dispose on another thread can abort a request in progress.
					lock (_objLock)
					{
						if (_wrInProgress != null)
						{
							_wrInProgress.Abort();
							_wrInProgress = null;
						}

						_resourceManager = null;
					}
				}
			}
			// Set even from the finalizer path, so later property access throws
			// ObjectDisposedException.
			_bDisposed = true;
		}
		/// <summary>
		/// Determine if the object is disposed
		/// </summary>
		protected bool Disposed
		{
			get { return _bDisposed; }
		}
		/// <summary>
		/// Check that the object is disposed
		/// </summary>
		protected void _CheckDisposed()
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().FullName);
		}
		/// <summary>
		/// Delette the object
		/// </summary>
		~HtmlReader()
		{
			DisposeObject(false);
		}
		/// <summary>
		/// The initial URL
		/// </summary>
		public string URL
		{
			get { _CheckDisposed(); return _strURL; }
		}
		/// <summary>
		/// The http result status
		/// </summary>
		public HttpStatusCode HTTPStatusCode
		{
			get { _CheckDisposed(); return _statusCode; }
		}
		/// <summary>
		/// The response URL, supports the servers URL redirection
		/// </summary>
		public string ResponseURL
		{
			get
			{
				_CheckDisposed();
				lock (_objLock)
				{
					return _strResponseURL;
				}
			}
		}
		/// <summary>
		/// The content type returned by the server
		/// </summary>
		public MIMEType ContentType
		{
			get
			{
				_CheckDisposed();
				lock (_objLock)
				{
					return _contentType;
				}
			}
		}
		/// <summary>
		/// The total bytes read at any one point
		/// </summary>
		public virtual long TotalBytesRead
		{
			// The base reader does not count bytes; readers with a body override this.
			get { return 0; }
		}
		/// <summary>
		/// The total content size if known
		/// </summary>
		public long ContentSize
		{
			// Stays -1 until a response arrives, and stays -1 when the server gives no length.
			get { return _lngContentSize; }
		}
		/// <summary>
		/// The resource manger
		/// </summary>
		protected ISiteResourceManager Manager
		{
			get { return _resourceManager; }
		}
		/// <summary>
		/// Open the stream
		/// </summary>
		public abstract void Open();
		/// <summary>
		/// Close the stream
		/// </summary>
		public void Close()
		{
			Dispose();
		}
		/// <summary>
		/// Configure the request
		/// </summary>
		/// <param name="webRequest"></param>
		protected virtual void ConfigureRequest(WebRequest webRequest) { }
		/// <summary>
		/// Open the stream
		/// </summary>
		protected HttpWebResponse OpenRequest()
		{
			lock (_objLock)
			{
				_wrInProgress = (HttpWebRequest)WebRequest.Create(_strURL);
				// Sixty seconds in milliseconds, applying to getting the response.
				_wrInProgress.Timeout = 60000; // 1 minute
				_wrInProgress.Credentials = CredentialCache.DefaultCredentials;
				_wrInProgress.UserAgent = "Sample WEB Lunx (http://www.sample-host.example)";
				// Subclasses adjust the request here, while still under the lock, before it is
				// sent.
				ConfigureRequest(_wrInProgress);
			}
			// Called outside the lock so a blocking wait does not stop Dispose from aborting the
			// request. Non-success statuses throw WebException here, so the fields below are set
			// only for a successful response.
			_wrResult = (HttpWebResponse)_wrInProgress.GetResponse();
			lock (_objLock)
			{
				_statusCode = _wrResult.StatusCode;
				// Records the final address after any automatic redirects.
				_strResponseURL = _wrResult.ResponseUri.ToString();
				_lngContentSize = _wrResult.ContentLength;
				_contentType = new MIMEType(_wrResult.ContentType);
			}
			return _wrResult;
		}
	}
}
