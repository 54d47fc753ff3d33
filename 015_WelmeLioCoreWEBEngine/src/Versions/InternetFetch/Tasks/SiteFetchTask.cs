/*
 * Runs one fetch of a URL as a task. Execute asks the subclass for a reader through CreateSource,
 * opens it, hands it to the subclass's OnExecute and stores the result that comes back. A thrown
 * exception is turned into an error result by the manager's result factory, except a canceled web
 * request, which leaves the result null. A tracker exists only when a completion callback was
 * given; it receives state and message updates, is completed with the stored result, is passed to
 * the callback and is then dropped. The reader field is shared with IsExecuting, Abandon and Close
 * under one lock.
 */
using System;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEBEngine.InternetFetch.Extras;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Shared;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Tasks
{
	/// <summary>
	/// A task used for checking resources.
	/// Do not call any directly, instead use the SiteFetcher
	/// </summary>
	internal abstract class SiteFetchTask<TRead> : ISiteFetchTask, ITask, ISiteFetchTaskTrack where TRead : class, IResourceReader
	{
		/// <summary>
		/// Guards _sourceReader and _tResult; subclasses reach it through SyncObject.
		/// </summary>
		private readonly object _syncLock = new Object();
		/// <summary>
		/// Set in Execute before Open and cleared by Close, so it is non-null only while a fetch
		/// holds a reader.
		/// </summary>
		private TRead _sourceReader;
		private ResultBase _tResult;
		/// <summary>
		/// Null when no completion callback was given, and set to null once Execute finishes, so
		/// every Tracker_ helper checks for null first.
		/// </summary>
		private Tracker _tracker;
		private readonly string _fetchURL;
		private readonly string _strAcceptResponse;
		private readonly object _objParam;
		private readonly Action<Tracker> _actComplete;

		/// <summary>
		/// The returned reader is opened by Execute and then passed to OnExecute as its
		/// resourceReader.
		/// </summary>
		protected abstract TRead CreateSource(ISiteResourceManager resourceManager, string strURL, string strAcceptResponse);
		protected abstract ResultBase OnExecute(ISiteResourceManager resourceManager, IResourceReader resourceReader, object objParam, ISiteFetchTaskMonitor taskMonitor);

		protected SiteFetchTask(string fetchUrl) : this(fetchUrl, null, null, null)
		{
		}

		protected SiteFetchTask(string fetchUrl, string acceptResponse) : this(fetchUrl, acceptResponse, null, null)
		{
		}

		protected SiteFetchTask(string fetchUrl, object objParam, Action<Tracker> actComplete) : this(fetchUrl, null, objParam, actComplete)
		{
		}

		protected SiteFetchTask(string fetchUrl, string acceptResponse, object objParam, Action<Tracker> actComplete)
		{
			this._fetchURL = fetchUrl;
			this._strAcceptResponse = acceptResponse;
			this._objParam = objParam;
			this._actComplete = actComplete;
			// Without a callback no tracker is made, and OnExecute gets EmptyMonitor.Monitor
			// instead.
			if(this._actComplete != null)
			{
				this._tracker = new Tracker(this);
			}
		}

		public string TaskUrl
		{
			get
			{
				return this._fetchURL;
			}
		}

		public object Params
		{
			get
			{
				return this._objParam;
			}
		}

		public ResultBase Result
		{
			get
			{
				return this._tResult;
			}
		}

		ResultBase ISiteFetchTask.Result
		{
			get
			{
				return this._tResult;
			}
		}

		ResultBase ISiteFetchTaskTrack.Result
		{
			get
			{
				return this._tResult;
			}
		}

		ITracker<ResultBase> ISiteFetchTaskTrack.Tracker
		{
			get
			{
				return this._tracker;
			}
		}

		void ISiteFetchTaskTrack.Abandon()
		{
			( ( ITask ) this ).Abandon();
		}

		protected object SyncObject
		{
			get
			{
				return this._syncLock;
			}
		}

		void ITask.Execute( ITaskManager tmManager, ITaskExecutor teExecutor )
		{
			var manager = tmManager as ISiteResourceManager;
			TRead source = null;
			ResultBase tResult = null;
			Exception exc = null;

			try
			{
				this.Tracker_UpdateState( ActionState.Status.Preparing );

				// A null or empty URL skips the fetch with no exception, so the stored result
				// stays null, yet the tracker still completes and the callback still runs.
				if( String.IsNullOrEmpty( this._fetchURL ) == false )
				{
					source = this.CreateSource( manager, this._fetchURL, this._strAcceptResponse );
					// The reader is published before Open, so Abandon or Close can reach it while
					// it is still opening.
					lock( this._syncLock )
					{
						this._sourceReader = source;
					}

					this.Tracker_UpdateState( ActionState.Status.Executing );
					source.Open();
					if(this._tracker == null)
					{
						tResult = this.OnExecute( manager, source, this._objParam, EmptyMonitor.Monitor );
					}
					else
					{
						tResult = this.OnExecute( manager, source, this._objParam, this._tracker );
					}

					this.Tracker_UpdateMessage( "Complete" );
				}
			}
			catch( BadContentTypeException exBadContentType )
			{
				exc = exBadContentType;
				this.Tracker_UpdateMessage( exBadContentType.Message );
			}
			catch( System.Net.WebException exWebError )
			{
				// A canceled request is not counted as an error: exc stays null and no error
				// result is built.
				if( exWebError.Status != System.Net.WebExceptionStatus.RequestCanceled )
				{
					exc = exWebError;
					this.Tracker_UpdateMessage( exWebError.Message );
				}
			}
			catch( Exception ex )
			{
				exc = ex;
				this.Tracker_UpdateMessage( ex.Message );
			}

			if( exc != null )
			{
				ResultError tResultError = null;
				// The response status for the error result is derived from the caught exception.
				ResponseStatus nStatus = ExceptionExtensions.ProcessNetError( exc );
				// Any failure while building the error result is swallowed, and the task then ends
				// with a null result.
				try
				{
					tResultError = manager.ResultFactory.CreateErrorResult( source, exc, nStatus, this._objParam );
					if(tResultError != null)
					{
						tResultError.OnFetchComplete();
					}
				}
				catch
				{
				}

				tResult = tResultError;
			}

			// Stored before Tracker_Complete, which reads _tResult.
			lock( this._syncLock )
			{
				this._tResult = tResult;
			}

			// The finally block closes the reader and drops the tracker even if the callback
			// throws.
			try
			{
				this.Tracker_Complete();
				if(this._actComplete != null)
				{
					this._actComplete.Invoke( this._tracker );
				}
			}
			finally
			{
				this.Close();
				this._tracker = null;
			}
		}

		/// <summary>
		/// True only between the reader being stored in Execute and Close clearing it.
		/// </summary>
		public bool IsExecuting()
		{
			lock( this._syncLock )
			{
				return this._sourceReader != null;
			}
		}

		void ITask.Abandon()
		{
			this.Tracker_Abandon();
			this.Close();
		}

		private void Tracker_UpdateState( ActionState.Status statusNew )
		{
			if(this._tracker == null)
			{
				return;
			}

			this._tracker._UpdateState( statusNew );
		}

		private void Tracker_UpdateMessage( string strMessage )
		{
			if(this._tracker == null)
			{
				return;
			}

			( ( ISiteFetchTaskMonitor ) this._tracker ).UpdateMessage( strMessage );
		}

		private void Tracker_Abandon()
		{
			if(this._tracker == null)
			{
				return;
			}

			this._tracker._Abandon();
		}

		private void Tracker_Complete()
		{
			if(this._tracker == null)
			{
				return;
			}

			this._tracker._Complete( this._tResult );
		}

		/// <summary>
		/// Safe to call twice, because the second call finds the field already null.
		/// </summary>
		private void Close()
		{
			lock( this._syncLock )
			{
				if(this._sourceReader != null)
				{
					this._sourceReader.Close();
					this._sourceReader = null;
				}
			}
		}
	}
}
