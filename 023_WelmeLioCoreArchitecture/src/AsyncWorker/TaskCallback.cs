/*
 * Wraps a delegate as a dispatchable task. Execute marks the monitor started, runs the delegate
 * with the monitor, and then marks it complete. If the delegate throws, the exception is logged
 * and recorded on the monitor instead. Either way the completion callback then runs, and Abandon
 * marks the monitor abandoned directly.
 */
using System;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    internal class TaskCallback<TParameter, TResult> : TaskDispatch<TParameter, TResult>
    {
        private readonly Action<Monitor<TParameter, TResult>> _actExecute;

        internal TaskCallback(TParameter message, Action<Monitor<TParameter, TResult>> actExecute,
            Action<Interface.ITracker<TResult>> actComplete)
            : base(message, actComplete)
        {
            _actExecute = actExecute;
        }

        public override object ExecutionObject
        {
            get { return _actExecute; }
        }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            try
            {
                Monitor.TaskStarted();
                _actExecute(Monitor);
                // Reached only when the delegate returns without throwing.
                Monitor.TaskComplete();
            }
            catch (Exception error)
            {
                AppLog.Output.WriteError(
                    $"Executing task '{_actExecute?.ToString()}'.",
                    "Callback Task", 
                    error);

                Monitor.TaskComplete(error);
            }

            // Runs on both the success and the failure path, because the catch block does not
            // rethrow.
            CallComplete();
        }

        public override void Abandon()
        {
            // Passing true makes Monitor mark abandonment itself rather than call this Abandon
            // again, which would loop.
            Monitor.Cancel(true);
        }
    }
}
