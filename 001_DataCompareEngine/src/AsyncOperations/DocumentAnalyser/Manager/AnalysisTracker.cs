/*
 * Gives callers a view of one analysis task: its result or error, whether it is still executing,
 * and a way to cancel it. Its lock object is shared with the task, which sets Result and Error
 * while holding it.
 */
using System;

using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Manager
{
    internal class AnalysisTracker<TResult> : IAnalysisTracker<TResult>
    {
        private readonly AnalysisTask<TResult> _task;

        private readonly object _sync = new object();

        private TResult _result;
        private Exception _error;


        internal AnalysisTracker(AnalysisTask<TResult> task)
        {
            _task = task;
        }

        public void Dispose()
        { }

        /// <summary>
        /// Reading the result rethrows the stored exception if the action failed, so callers get
        /// the error instead of a default value.
        /// </summary>
        public TResult Result
        {
            get 
            {
                lock (_sync)
                {
                    if (_error != null)
                        throw _error;

                    return _result;
                }
            }
            internal set => _result = value;
        }
        public Exception Error
        {
            get 
            {
                lock (_sync)
                {
                    return _error;
                }
            }
            internal set => _error = value;
        }

        internal object Sync => _sync;

        public void Cancel()
        {
            _task.Abandon();
        }

        public bool IsActive()
        {
            return _task.IsExecuting();
        }
    }
}
