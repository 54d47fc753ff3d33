/*
 * Wraps an IAsynAction so the task dispatcher can run it. Execute marks the shared Monitor as
 * started, hands that monitor to the action, then marks it complete. If the action throws, the
 * exception is logged and passed to TaskComplete instead. Abandon marks the monitor abandoned
 * before telling the action to abandon.
 */
using System;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    internal class TaskEmbedded<TParameter, TResult> : TaskDispatch<TParameter, TResult>
    {
        private readonly IAsynAction<TParameter, TResult> _asynTask;

        internal TaskEmbedded(TParameter message, IAsynAction<TParameter, TResult> asynTask, Action<ITracker<TResult>> actComplete)
            : base(message, actComplete)
        {
            _asynTask = asynTask;
        }

        public override object ExecutionObject { get { return _asynTask; } }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            try
            {
                Monitor.TaskStarted();
                _asynTask.Execute(Monitor);
                Monitor.TaskComplete();
            }
            catch (Exception e)
            {
                AppLog.Output.WriteError($"Executing task '{_asynTask}'.", "Embedded Task", e);
                Monitor.TaskComplete(e);
            }

            // Reached whether or not the action threw, because the catch does not rethrow.
            CallComplete();
        }

        public override void Abandon()
        {
            Monitor.TaskAbandoned();
            _asynTask.Abandon();
        }
    }
}
