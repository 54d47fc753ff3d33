/*
 * Runs one analysis action on a task executor and tracks its state for callers holding the
 * tracker. Execute marks the task executing, runs the action with a running check that Abandon can
 * turn false, stores the result or exception in the tracker, and then invokes the completion
 * callback. State changes are made under the tracker's lock, so the state readers see a consistent
 * value.
 */
using System;

using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Constant;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;

using WelmeLio.Core.Architecture.Threading;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Manager
{
    internal class AnalysisTask<TResult> : IAnalysisTask
    {
        private readonly IAnalysisAction<TResult> _action;

        private readonly AnalysisTracker<TResult> _trackerExecute;
        private readonly Action<AnalysisTracker<TResult>> _actComplete;

        /// <summary>
        /// Read by the action through its running check; Abandon clears it so a cooperative action
        /// stops and returns null.
        /// </summary>
        private bool _running;
        private TaskState _taskState;

        internal AnalysisTask(IAnalysisAction<TResult> action, Action<AnalysisTracker<TResult>> actComplete)
        {
            _action = action;
            _trackerExecute = new AnalysisTracker<TResult>(this);
            _actComplete = actComplete;
        }

        public IAnalysisAction<TResult> Action => _action;
        object IAnalysisTask.Action => _action;

        public AnalysisTracker<TResult> Tracker => _trackerExecute;

        public void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            try
            {
                TResult result;

                lock (_trackerExecute.Sync)
                {
                    _taskState = TaskState.Executing;
                }

                _running = true;
                result = _action.Execute(() => _running);

                lock (_trackerExecute.Sync)
                {
                    _trackerExecute.Result = result;

                    // Only moves to Complete if still Executing, so an Abandon during the run
                    // keeps the Abandoned state even though a result is stored.
                    if (_taskState == TaskState.Executing)
                        _taskState = TaskState.Complete;
                }
            }
            catch (Exception ex)
            {
                lock (_trackerExecute.Sync)
                {
                    _trackerExecute.Error = ex;
                    _taskState = TaskState.Error;
                }
            }
            finally
            {
                _running = false;
            }

            // The callback runs after both success and failure, and any exception it throws is
            // discarded so it cannot escape Execute.
            try
            {
                _actComplete(_trackerExecute);
            }
            catch (Exception)
            { }
        }

        public bool IsExecuting()
        {
            lock (_trackerExecute.Sync)
            {
                return _taskState == TaskState.Executing;
            }
        }

        public bool IsCompleted()
        {
            lock (_trackerExecute.Sync)
            {
                // Complete, Error and Abandoned all count as completed; only Queued and Executing
                // do not.
                return _taskState != TaskState.Queued && _taskState != TaskState.Executing;
            }
        }

        /// <summary>
        /// Does not stop the action directly; it only flips the running check seen by the action.
        /// </summary>
        public void Abandon()
        {
            lock (_trackerExecute.Sync)
            {
                _taskState = TaskState.Abandoned;
            }

            _running = false;
        }
    }
}
