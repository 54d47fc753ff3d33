/*
 * Base for dispatchable tasks that pairs each task with its own Monitor, a Tracker built on that
 * monitor, and an optional completion callback. The constructor hands this task to the monitor, so
 * the monitor can later reach back to it for Abandon and ResolveTracker. Subclasses implement
 * Execute and Abandon and call CallComplete when execution ends.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading;
using System;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    internal abstract class TaskDispatch<TParameter, TResult> : ITaskDispatch
    {
        #region Fields

        private readonly Monitor<TParameter, TResult> _monitorExecute;
        private readonly ITracker<TResult> _trackerExecute;
        private readonly Action<ITracker<TResult>> _actComplete;

        #endregion

        #region Constructors

        protected TaskDispatch(TParameter message, Action<ITracker<TResult>> actComplete)
        {
            // This task is passed to the monitor before any subclass constructor body has run, so
            // the monitor gets the reference before the subclass fields are assigned.
            _monitorExecute = new Monitor<TParameter, TResult>(this, message);
            _trackerExecute = new Tracker<TParameter, TResult>(_monitorExecute);
            _actComplete = actComplete;
        }

        #endregion

        #region Action information properties

        public Monitor<TParameter, TResult> Monitor
        {
            get { return _monitorExecute; }
        }

        public ITracker<TResult> Tracker
        {
            get { return _trackerExecute; }
        }

        /// <summary>
        /// The non-generic interface member returns the same tracker instance as the generic
        /// property.
        /// </summary>
        ITracker ITaskDispatch.Tracker
        {
            get { return _trackerExecute; }
        }

        #endregion

        #region IExecution members

        public abstract object ExecutionObject { get; }

        #endregion

        #region Action Process Methods

        /// <summary>
        /// Gets whether the action is currently executing.
        /// </summary>
        public bool IsExecuting()
        {
            // Follows the monitor's running flag, which every completion or abandon path clears.
            return _monitorExecute.Running;
        }

        #endregion

        #region ITask Members

        public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

        public abstract void Abandon();

        #endregion

        protected void CallComplete()
        {
            // A null callback is allowed, and any exception the callback throws is caught and
            // dropped so it never leaves Execute.
            if (_actComplete != null)
            {
                try
                {
                    _actComplete(_trackerExecute);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
