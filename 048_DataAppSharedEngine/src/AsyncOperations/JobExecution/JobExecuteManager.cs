/*
 * Keeps one DataCleanTracker for each queued clean task and passes the work to a private
 * Background pool that is created disabled. Queueing attaches each tracker to the handle the pool
 * returns and adds it to _trackers under _syncLock. TasksQueued, IsActive and KillCleanTask use
 * the same lock. Running tasks call back into OnTaskStarting and OnTaskComplete to raise the two
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Events;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture;

namespace DataApp.Shared.Engine.AsyncOperations.JobExecution
{
    /// <summary>
    /// Queues clean tasks on a private background pool (at least four threads) that runs nothing
    /// until StartProcessing. Disposing it stops the pool.
    /// </summary>
    public partial class JobExecuteManager : IDisposable
    {
        private readonly Background _background;
        /// <summary>
        /// Trackers leave this list only through KillCleanTask, so finished tasks are still counted
        /// by TasksQueued.
        /// </summary>
        private readonly List<DataCleanTracker> _trackers = new List<DataCleanTracker>();
        private readonly object _syncLock = new object();

        public JobExecuteManager()
        {
            // The thread count is the processor count, but never below four: two cores give 4
            // threads, sixteen give 16.
            _background = Background.CreatePrivate(ThreadPriority.Normal, Math.Max(4, Environment.ProcessorCount));
            _background.Enabled = false;
        }

        /// <summary>
        /// Raised on a worker thread as a task begins and when it ends.
        /// </summary>
        public event DataCleanTaskEventDelegate TaskStarting;

        public event DataCleanTaskEventDelegate TaskComplete;

        public int TasksQueued
        {
            get { lock (_syncLock) return _trackers.Count; }
        }

        public DataCleanTracker QueueCleanTask(ISourceDescriptor source, ITargetDescriptor target, DataCleanExecutor cleanerExecutor)
        {
            DataCleanTracker tracker = new DataCleanTracker(source, target);
            DataCleanTaskParams taskParams = new DataCleanTaskParams
            {
                Source = source,
                Target = target,
                Executor = cleanerExecutor,
                Tracker = tracker,
                Manager = this
            };

            // Each run gets a new DataCleanTask from the factory, and the completion callback
            // moves the tracker's LastChange when the pool reports that the task is done.
            tracker.Attach(_background.Start<DataCleanTaskParams, DataCleanTracker>(taskParams, () => new DataCleanTask(), completed => tracker.MarkChange()));
            lock (_syncLock)
            {
                _trackers.Add(tracker);
            }
            return tracker;
        }

        /// <summary>
        /// Stops a task and forgets it.
        /// </summary>
        public void KillCleanTask(DataCleanTracker tracker)
        {
            // The tracker is cancelled before it is removed, so the worker still sees
            // CancelRequested. Removing a tracker that is not listed does nothing.
            tracker.Cancel();
            lock (_syncLock)
            {
                _trackers.Remove(tracker);
            }
        }

        internal void OnTaskStarting(DataCleanTracker tracker)
        {
            // Handlers run synchronously on the worker thread, so a slow handler holds up the
            // task.
            TaskStarting?.Invoke(this, new DataCleanTaskEventEventArgs(tracker));
        }

        internal void OnTaskComplete(DataCleanTracker tracker)
        {
            TaskComplete?.Invoke(this, new DataCleanTaskEventEventArgs(tracker));
        }

        public void StartProcessing()
        {
            _background.Enabled = true;
        }

        public bool IsActive()
        {
            lock (_syncLock)
            {
                // Killed tasks are no longer listed, so they never make the manager active.
                return _trackers.Any(tracker => tracker.IsActive());
            }
        }

        public void Dispose()
        {
            _background.Dispose();
        }
    }
}
