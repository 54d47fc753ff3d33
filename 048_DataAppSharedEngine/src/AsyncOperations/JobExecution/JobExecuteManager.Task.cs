/*
 * Runs a self-contained IDataCleanTask on the manager's background pool and hands back the tracker
 * the worker fills in. The tracker is attached to the handle the pool returns and then listed
 * under the lock. When the task runs, the worker names the monitor, announces the start, stores
 * the row count that Execute returns, and raises completion even when Execute throws.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Interface;
using DataApp.Shared.Engine.DataClean;
using WelmeLio.Core.Architecture.AsyncWorker;

namespace DataApp.Shared.Engine.AsyncOperations.JobExecution
{
    /// <summary>
    /// Queues tasks that read and write their own files (see IDataCleanTask) on the same pool as
    /// the clean tasks.
    /// </summary>
    public partial class JobExecuteManager
    {
        public DataCleanTracker QueueCleanTask(IDataCleanTask task)
        {
            DataCleanTracker tracker = new DataCleanTracker();

            tracker.Attach(_background.Start<IDataCleanTask, DataCleanTracker>(task, (Monitor<IDataCleanTask, DataCleanTracker> monitor) =>
            {
                monitor.Initialise(monitor.Parameter.Name);
                monitor.Result = tracker;
                // Gives LastChange its first value, so observers can tell a started task from one
                // still queued.
                tracker.MarkChange();
                OnTaskStarting(tracker);
                try
                {
                    // The returned count replaces any count the task set on the tracker while it
                    // ran.
                    tracker.SetRowCount(monitor.Parameter.Execute(tracker, monitor));
                }
                finally
                {
                    OnTaskComplete(tracker);
                }
            }, completed => tracker.MarkChange()));
            lock (_syncLock)
            {
                _trackers.Add(tracker);
            }
            return tracker;
        }
    }
}
