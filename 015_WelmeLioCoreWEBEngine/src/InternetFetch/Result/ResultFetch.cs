using System;
using System.Linq;
using System.Net;

using WelmeLio.Core.Architecture.Interface;

using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;

using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a result from internet fetch
	/// </summary>
	public abstract class ResultFetch : IResult
	{
		/// <summary>
		/// Initial URL
		/// </summary>
		private string _strURL = string.Empty;
		/// <summary>
		/// Redirected URL
		/// </summary>
		private string _strResponseURL = string.Empty;
		/// <summary>
		/// Indicates if the object is diposed
		/// </summary>
		private bool _bDisposed;
		/// <summary>
		/// The site resource manager
		/// </summary>
		private ISiteResourceManager _tManager;
		/// <summary>
		/// The HTTP result status
		/// </summary>
		private HttpStatusCode? _intHTTPResult;
		/// <summary>
		/// The content type reported
		/// </summary>
		private MIMEType _strContentType;
		/// <summary>
		/// The timing for the operation
		/// </summary>
		private DateTime? _dtStarted, _dtComplete;
		/// <summary>
		/// An error indicated
		/// </summary>
		private Exception _expError;

		/// <summary>
		/// Create a fetch result
		/// </summary>
		/// <param name="strURL"></param>
		protected ResultFetch(string strURL)
		{
			_strURL = strURL;
		}
		/// <summary>
		/// Free resources
		/// </summary>
		public void Dispose()
		{
			// Standard dispose pattern: the finalizer is suppressed because resources were
			// released directly.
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

			}
			// Set on every call, so repeated Dispose calls do no harm and subclasses must guard
			// their own cleanup.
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
		~ResultFetch()
		{
			DisposeObject(false);
		}
		/// <summary>
		/// The initial URL request
		/// </summary>
		public string URL
		{
			get { return _strURL; }
			protected internal set
			{
				_strURL = value;
			}
		}
		/// <summary>
		/// The originating manager
		/// </summary>
		protected internal ISiteResourceManager Manager
		{
			get { return _tManager; }
			set { _tManager = value; }
		}
		/// <summary>
		/// The HTTP result
		/// </summary>
		public HttpStatusCode? HTTPResult
		{
			get { return _intHTTPResult;  }
			internal set { _intHTTPResult = value; }
		}
		/// <summary>
		/// The response URL
		/// </summary>
		public string ResponseURL
		{
			get
			{
				// Before a response is recorded, or with no redirect stored, the final address
				// falls back to the requested URL.
				if (string.IsNullOrEmpty(_strResponseURL))
					return _strURL;
				return _strResponseURL;
			}
			internal set { _strResponseURL = value; }
		}
		/// <summary>
		/// The content type
		/// </summary>
		public MIMEType ContentType
		{
			get
			{
				// Without a reported type, the type is guessed from the URL's file name and
				// cached; this needs Manager to be set or it throws.
				if (_strContentType == null)
					_strContentType = _tManager.MimeTypes.FromFileName(_strURL);
				return _strContentType;
			}
			internal set { _strContentType = value; }
		}
		/// <summary>
		/// The error description
		/// </summary>
		public Exception Error
		{
			get { return _expError; }
			internal set
			{
				// Only the first error is kept, so later follow-on failures do not hide the
				// original cause.
				if (_expError == null)
					_expError = value;
			}
		}
		/// <summary>
		/// Retrieve the time taken for the operation
		/// </summary>
		public TimeSpan ProcessTime
		{
			get
			{
				// Both stamps are needed; a fetch that never started or never completed reports
				// zero time.
				if (_dtStarted.HasValue &&
					_dtComplete.HasValue)
					return _dtComplete.Value - _dtStarted.Value;
				return TimeSpan.Zero;
			}
		}
		/// <summary>
		/// The process time
		/// </summary>
		protected internal int? Duration
		{
			get
			{
				if (_dtStarted.HasValue &&
					_dtComplete.HasValue)
					return (int)(_dtComplete.Value - _dtStarted.Value).TotalMilliseconds;
				return null;
			}
		}
		/// <summary>
		/// Initialise the operation
		/// </summary>
		protected virtual void OnFetchInitialise()
		{
		}
		/// <summary>
		/// Process is complete
		/// </summary>
		/// <param name="responseStatus"></param>
		protected virtual void OnFetchComplete(ResponseStatus responseStatus)
		{
			
		}
		/// <summary>
		/// Initialise the operation
		/// </summary>
		internal void _FetchInitialise()
		{
			// Stamped before the subclass hook, so time spent opening destinations counts toward
			// ProcessTime.
			_dtStarted = DateTime.Now;

			OnFetchInitialise();
		}
		/// <summary>
		/// Complete the process
		/// </summary>
		/// <param name="responseStatus"></param>
		internal void _FetchComplete(ResponseStatus responseStatus)
		{
			// Stamped before the subclass hook, so closing files is not counted in the duration.
			_dtComplete = DateTime.Now;

			OnFetchComplete(responseStatus);
		}
	}
}
