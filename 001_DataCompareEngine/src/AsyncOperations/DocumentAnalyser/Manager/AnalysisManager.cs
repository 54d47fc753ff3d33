/*
 * Runs analysis actions on thread-pool workers, keeping the started, unfinished ones in a list
 * guarded by _sync. Starting an action first abandons tracked actions of the same exact runtime
 * type. Each task's completion callback removes it from the list before passing the tracker on.
 * Cancel and running checks match by exact type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Manager
{
    /// <summary>
    /// Runs analysis actions on worker threads; starting an action of a type cancels the one of the
    /// same type still running, so only the latest result of each kind arrives.
    /// </summary>
    public class AnalysisManager : IAnalysisManager
    {
        private readonly object _sync = new object();
        private readonly List<IAnalysisTask> _tasks = new List<IAnalysisTask>();

        public bool Enabled { get; set; } = true;

        public IAnalysisTracker<TResult> StartAction<TResult>(IAnalysisAction<TResult> action, Action<IAnalysisTracker<TResult>> actComplete)
        {
            // Returns null and starts nothing when disabled or given no action.
            if (!Enabled || action == null)
                return null;

            CancelAction(action.GetType());

            AnalysisTask<TResult> task = null;
            // Declared first so the callback can remove this same task; the task only starts
            // executing after the assignment.
            task = new AnalysisTask<TResult>(action, tracker =>
            {
                lock (_sync)
                    _tasks.Remove(task);
                actComplete?.Invoke(tracker);
            });

            lock (_sync)
                _tasks.Add(task);

            Task.Run(() => task.Execute(null, null));
            return task.Tracker;
        }

        public void CancelAction(Type typeTask)
        {
            List<IAnalysisTask> cancel;
            lock (_sync)
                cancel = _tasks.Where(task => task.Action?.GetType() == typeTask).ToList();

            // Abandoned from a copy taken under the lock, so a task leaving the list during the
            // loop does not disturb it.
            foreach (IAnalysisTask task in cancel)
                task.Abandon();
        }

        public bool IsActionRunning(Type typeTask)
        {
            lock (_sync)
                return _tasks.Any(task => task.Action?.GetType() == typeTask && !task.IsCompleted());
        }
    }
}
