using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using WelmeLio.Core.Forms.Extensions;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading.Extras;
using WelmeLio.Core.Architecture.Threading.Background;

namespace WelmeLio.Core.Forms.Background
{
	/// <summary>
	/// Use to start and display information about background tasks.
	/// </summary>
	public class TaskCoordinator : ITaskCoordinator
	{
		/// <summary>
		/// Set on both the Dispose and the finalizer paths. Every public member except the events
		/// then throws ObjectDisposedException through _CheckDisposed.
		/// </summary>
		private bool									_bDisposed;

		private Form									_frmOwner;
		/// <summary>
		/// The coordinator owns this operator and disposes it with itself. Enabled, CurrentTask and
		/// all Start* calls are forwarded to it.
		/// </summary>
		private Operator								_operatorBackground;

		/// <summary>
		/// Backing delegates for TaskStarted and TaskComplete. _TaskStarted and _TaskComplete raise
		/// them on the owner form's thread.
		/// </summary>
		private event TaskChangeEventHandler			_evntTaskStarted;
		private event TaskChangeEventHandler			_evntTaskComplete;

		/// <summary>
		/// preferred Construct
		/// </summary>
		/// <param name="frmOwner"></param>
		public TaskCoordinator(Form frmOwner)
		{
			// The owner may be null. CallOnFormsThread then returns null without running the
			// delegate, and the task events are never raised.
			_frmOwner = frmOwner;
			_operatorBackground = new Operator(this);
		}

		#region Dispose implementation

		/// <summary>
		/// Execute when the using statement is given or when code calls Dispose
		/// </summary>
		public void Dispose()
		{
			DisposeObject(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposing actions: free managed and unmanaged objects, set references to null if using managed targets.
		/// WARNING: If this is called from the Finalizer, managed objects will already be collected and not available.
		/// </summary>
		/// <param name="bDisposing">False from the Finalizer. True from calls to Dispose().</param>
		protected virtual void DisposeObject(bool bDisposing)
		{
			// A second Dispose skips the release steps, so the operator is disposed only once.
			if(!_bDisposed)
			{
				// On the finalizer path the managed fields are left alone and only the flag is
				// set.
				if(bDisposing)
				{
					if(_frmOwner != null)
					{
						// The owner form is only released here, never disposed. It stays the
						// caller's to close.
						_frmOwner = null;
					}
					if(_operatorBackground != null)
					{
						// Nulled after disposal. Later calls to Enabled or Start* stop at
						// _CheckDisposed before they can reach this field.
						_operatorBackground.Dispose();
						_operatorBackground	= null;
					}
				}
			}
			//Not my memory (c++), but set this just in case
			_bDisposed = true;
		}

		/// <summary>
		/// Protected attribute available to descendants
		/// </summary>
		protected bool Disposed
		{
			get
			{
				return _bDisposed;
			}
		}	

		/// <summary>
		/// For safegaurding calls to instances that have been disposed
		/// </summary>
		protected void _CheckDisposed()
		{
			if(_bDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		/// <summary>
		/// NOT stmandard Dispose() implementation. Only called if there is a bug before calling Dispose()
		/// so resources don't leak
		/// </summary>
		[SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "0", Justification = "It's fine")]
		~TaskCoordinator()
		{
			// Passes false so the finalizer never touches the operator or the form.
			DisposeObject(false);
		}
		#endregion Dispose implementation

		/// <summary>
		/// The form this object will use for marshaling calls
		/// </summary>
		public Form Owner
		{
			get
			{
				_CheckDisposed();
				return _frmOwner;
			}
		}

		/// <summary>
		/// Availibility of the ability to start background tasks
		/// </summary>
		public bool Enabled
		{
			get
			{
				_CheckDisposed();
				return _operatorBackground.Enabled;
			}
			set
			{
				_CheckDisposed();
				_operatorBackground.Enabled	= value;
			}
		}

		/// <summary>
		/// Reference to the currently executing task. may be null
		/// </summary>
		public IMonitored CurrentTask
		{
			get
			{
				_CheckDisposed();
				return _operatorBackground.CurrentTask;
			}
		}

		/// <summary>
		/// Start an in line task.
		/// Throws an exception if there is a task running
		/// </summary>
		/// <param name="background"></param>
		/// <returns></returns>
		public IMonitored StartEmbedded(IBackgroundTask background)
		{
			_CheckDisposed();
			return _operatorBackground.StartEmbedded(background);
		}

		/// <summary>
		/// Start a callback within the task coordinator
		/// Throws an exception if there is a task running
		/// </summary>
		/// <param name="backgroundTaskDelegate"></param>
		/// <returns></returns>
		public IMonitored StartCallback(BackgroundTaskDelegate backgroundTaskDelegate)
		{
			_CheckDisposed();
			return _operatorBackground.StartCallback(backgroundTaskDelegate);
		}

		/// <summary>
		/// Start a callback with a parameter
		/// Throws an exception if there is a task running
		/// </summary>
		/// <typeparam name="TParameter"></typeparam>
		/// <param name="backgroundTaskDelegate"></param>
		/// <param name="tParameter"></param>
		/// <returns></returns>
		public IMonitored StartCallback<TParameter>(BackgroundTaskDelegate<TParameter> backgroundTaskDelegate, TParameter tParameter)
		{
			_CheckDisposed();
			return _operatorBackground.StartCallback(backgroundTaskDelegate, tParameter);
		}
		/// <summary>
		/// Start a callback with a parameter
		/// Throws an exception if there is a task running
		/// </summary>
		/// <typeparam name="TInput"></typeparam>
		/// <typeparam name="TOutput"></typeparam>
		/// <param name="backgroundTaskDelegate"></param>
		/// <param name="tInput"></param>
		/// <param name="tOutput"></param>
		/// <returns></returns>
		public IMonitored StartCallback<TInput, TOutput>(BackgroundTaskDelegate<TInput, TOutput> backgroundTaskDelegate, TInput tInput, TOutput tOutput)
		{
			_CheckDisposed();
			return _operatorBackground.StartCallback(backgroundTaskDelegate, tInput, tOutput);
		}

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <returns></returns>
		public bool ProgressBackgroundTask(IMonitored monitorProgress, int intDisplayPause)
		{
			// Defaults: no title, and the dialog closes itself when the task ends.
			return ProgressBackgroundTask(string.Empty, monitorProgress, intDisplayPause, false);
		}

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <param name="bHoldAfterComplete">If the dialog comes up to show progress, don't auto close - Allow the user to close by using button or 'x'.</param>
		/// <returns></returns>
		public bool ProgressBackgroundTask(IMonitored monitorProgress, int intDisplayPause, bool bHoldAfterComplete)
		{
			return ProgressBackgroundTask(string.Empty, monitorProgress, intDisplayPause, bHoldAfterComplete);
		}

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="strTitle">The tile of the task dialog</param>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <returns></returns>
		public bool ProgressBackgroundTask(string strTitle, IMonitored monitorProgress, int intDisplayPause)
		{
			return ProgressBackgroundTask(strTitle, monitorProgress, intDisplayPause, false);
		}

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="strTitle">The tile of the task dialog</param>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <param name="bHoldAfterComplete">If the dialog comes up to show progress, don't auto close - Allow the user to close by using button or 'x'.</param>
		/// <returns></returns>
		public bool ProgressBackgroundTask(string strTitle, IMonitored monitorProgress, int intDisplayPause, bool bHoldAfterComplete)
		{
			_CheckDisposed();
			try
			{
				//Hold the task a little before starting to give if a comple of milli-seconds to complete before displaying the task progress bar
				//(I use this mostly for list/tree population which doesn't usually really need progress enabled, but can sometimes
				//lock the screen long enough for it to appear unresolved before calling a refresh).
				if(bHoldAfterComplete || !monitorProgress.WaitCompleted(intDisplayPause))
				{
					// Modal: this returns only after the dialog closes. The dialog closes itself
					// on completion or failure unless it is held.
					TaskProgressDialog.ShowDialog(_frmOwner, strTitle, monitorProgress, bHoldAfterComplete);
				}
			}
			catch(Exception ex)
			{
				//Background thread issues may not be handled correctly.
				AppLog.Output.WriteError("Executing task '" + strTitle + "'", ex);
				// A failure to wait or to show the dialog is logged with the title and rethrown
				// with its stack intact. The task's own error is checked below instead.
				throw;	
			}

			//Thows an exception.
			if(monitorProgress.Error != null)
			{
				// The task's error is raised on the caller's thread only after the dialog has
				// closed, and only wrapped. Callers must catch DelayedThreadException, not the
				// task's original exception type.
				throw new DelayedThreadException("Background task error", monitorProgress.Error);
			}

			//Indicates whether this task should be considered a completed
			//successfully for the purpose of caller closing the view.
			return (monitorProgress.Sucessful());
		}

		#region Callback Target Delegate, OnPropertyChange

		/// <summary>
		/// Invoke a delegate on the forms thread
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public object CallOnFormsThread(Delegate method, params object[] args)
		{
			_CheckDisposed();
			// Without an owner form the delegate is skipped and null is returned, so callers
			// cannot tell this apart from a delegate that returned null.
			if(_frmOwner != null)
			{
				// Control.Invoke blocks until the delegate has run on the form's thread. A call
				// from a thread that the UI thread is itself waiting on never returns.
				return _frmOwner.Invoke(method, args);
			}
			return null;
		}

		#endregion Callback Target Delegate, OnPropertyChange


		#region Events

		/// <summary>
		/// Task has started
		/// </summary>
		public event TaskChangeEventHandler TaskStarted
		{
			add
			{
				_evntTaskStarted += value;
			}
			remove
			{
				_evntTaskStarted -= value;
			}
		}

		/// <summary>
		/// Task has started
		/// </summary>
		/// <param name="taskMonitored"></param>
		protected virtual void OnTaskStarted(TaskMonitored taskMonitored)
		{
			if(_evntTaskStarted != null)
			{
				_evntTaskStarted(this, new TaskChangeEventArgs(taskMonitored));
			}
		}

		/// <summary>
		/// Task has finished
		/// </summary>
		public event TaskChangeEventHandler TaskComplete
		{
			add
			{
				_evntTaskComplete += value;
			}
			remove
			{
				_evntTaskComplete -= value;
			}
		}

		/// <summary>
		/// Task has finished
		/// </summary>
		/// <param name="taskMonitored"></param>
		protected virtual void OnTaskComplete(TaskMonitored taskMonitored)
		{
			if(_evntTaskComplete != null)
			{
				_evntTaskComplete(this, new TaskChangeEventArgs(taskMonitored));
			}
		}

		#endregion Events


		#region Implementation calls

		/// <summary>
		/// Let the task coordinator know when the background task has been started
		/// </summary>
		/// <param name="taskMonitored"></param>
		internal void _TaskStarted(TaskMonitored taskMonitored)
		{
			// Task events are raised only while the operator is enabled and an owner form exists.
			// Invoke blocks the reporting thread until all handlers have returned.
			if(_frmOwner != null && _operatorBackground.Enabled)
			{
				// Marshalled to the owner's thread so handlers may touch controls directly.
				_frmOwner.Invoke(new Action<TaskMonitored>(OnTaskStarted), taskMonitored);
			}
		}

		/// <summary>
		/// Let the task coordinator know when the background task has finished
		/// </summary>
		/// <param name="taskMonitored"></param>
		internal void _TaskComplete(TaskMonitored taskMonitored)
		{
			if(_frmOwner != null && _operatorBackground.Enabled)
			{
				_frmOwner.Invoke(new Action<TaskMonitored>(OnTaskComplete), taskMonitored);
			}
		}

		#endregion Implementation calls
	}
}
