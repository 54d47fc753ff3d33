using System;
using System.Windows.Forms;
using WelmeLio.Core.Architecture.Threading.Background;

namespace WelmeLio.Core.Forms.Background
{
	/// <summary>
	/// Event delegate for task events
	/// </summary>
	public delegate void TaskChangeEventHandler(object sender, TaskChangeEventArgs e);

	/// <summary>
	/// Coordinates background Tasks
	/// </summary>
	public interface ITaskCoordinator
	{
		/// <summary>
		/// TaskCoordinator raises both events on the owner form's thread, and only while background
		/// tasks are enabled. Handlers block the task's reporting thread until they return.
		/// </summary>
		event TaskChangeEventHandler TaskStarted;
		event TaskChangeEventHandler TaskComplete;

		/// <summary>
		/// The form this object will use for marshalling back calls
		/// </summary>
		Form Owner
		{
			// May be null. A coordinator without an owner cannot marshal calls, so
			// CallOnFormsThread returns null and no task events are raised.
			get;
		}

		/// <summary>
		/// Reference to the currently excuting backgroundj task
		/// </summary>
		IMonitored CurrentTask
		{
			// Null when no task is running. Read it on each use instead of caching it, since it
			// changes as tasks start and finish.
			get;
		}

		/// <summary>
		/// Start an inline background task
		/// </summary>
		/// <param name="background"></param>
		/// <returns></returns>
		IMonitored StartEmbedded(IBackgroundTask background);

		/// <summary>
		/// Start a callback delegate within the Coordinator
		/// </summary>
		/// <param name="backgroundTaskDelegate"></param>
		/// <returns></returns>
		IMonitored StartCallback(BackgroundTaskDelegate backgroundTaskDelegate);

		/// <summary>
		/// Start a callback delegate in the coordinator with a parameter
		/// </summary>
		/// <typeparam name="TParameter"></typeparam>
		/// <param name="backgroundTaskDelegate"></param>
		/// <param name="tParameter"></param>
		/// <returns></returns>
		IMonitored StartCallback<TParameter>(BackgroundTaskDelegate<TParameter> backgroundTaskDelegate, TParameter tParameter);

		/// <summary>
		/// Start a callback delegate in the coordinator with a parameter and a return object
		/// </summary>
		/// <typeparam name="TInput"></typeparam>
		/// <typeparam name="TOutput"></typeparam>
		/// <param name="backgroundTaskDelegate"></param>
		/// <param name="tInput"></param>
		/// <param name="tOutput"></param>
		/// <returns></returns>
		IMonitored StartCallback<TInput, TOutput>(BackgroundTaskDelegate<TInput, TOutput> backgroundTaskDelegate, TInput tInput, TOutput tOutput);

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <returns></returns>
		bool ProgressBackgroundTask(IMonitored monitorProgress, int intDisplayPause);

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <param name="bHoldAfterComplete">If the dialog comes up to show progress, don't auto close - Allow the user to close by using button or 'x'.</param>
		/// <returns></returns>
		bool ProgressBackgroundTask(IMonitored monitorProgress, int intDisplayPause, bool bHoldAfterComplete);

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="strTitle">Tile of this form</param>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <returns></returns>
		bool ProgressBackgroundTask(string strTitle, IMonitored monitorProgress, int intDisplayPause);

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="strTitle">Tile of this form</param>
		/// <param name="monitorProgress"></param>
		/// <param name="intDisplayPause">Time in milliseconds to pause to see if the task completes fast enough to not warrant the progress dialog</param>
		/// <param name="bHoldAfterComplete">If the dialog comes up to show progress, don't auto close - Allow the user to close by using button or 'x'.</param>
		/// <returns></returns>
		bool ProgressBackgroundTask(string strTitle, IMonitored monitorProgress, int intDisplayPause, bool bHoldAfterComplete);

		/// <summary>
		/// Invoke a method on the forms thread
		/// </summary>
		/// <param name="method"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		object CallOnFormsThread(Delegate method, params object[] args);
	}
}
