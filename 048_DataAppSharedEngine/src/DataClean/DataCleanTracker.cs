using System;
using System.Threading;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataApp.Shared.Engine.DataClean
{
    /// <summary>
    /// Progress of one clean task: its state and message come from the task's tracker, the row
    /// and error counts from the executor.
    /// </summary>
    public class DataCleanTracker
    {
        private ITracker _tracker;
        private int _rowCount;
        private int _errorCount;
        private volatile bool _cancelRequested;
        private DateTime? _lastChange;

        public DataCleanTracker()
        {
        }

        public DataCleanTracker(ISourceDescriptor source, ITargetDescriptor target)
        {
            Source = source;
            Target = target;
        }

        public ISourceDescriptor Source { get; }

        public ITargetDescriptor Target { get; }

        /// <summary>
        /// Queued and preparing tasks are Pending; a cancelled one is Canceled.
        /// </summary>
        public ActionState.Status Status
        {
            get
            {
                ActionState.Status status = _tracker?.Status ?? ActionState.Status.Queued;
                if (status == ActionState.Status.Queued || status == ActionState.Status.Preparing)
                    return _cancelRequested ? ActionState.Status.Canceled : ActionState.Status.Pending;
                if (status == ActionState.Status.Abandoned || (_cancelRequested && status == ActionState.Status.Complete))
                    return ActionState.Status.Canceled;
                return status;
            }
        }

        /// <summary>
        /// When the task last moved on (a row, an error, its end), or null before it started.
        /// </summary>
        public DateTime? LastChange => _lastChange;

        public bool IsCompleted() => _tracker?.IsCompleted() ?? _cancelRequested;

        public int RowCount => _rowCount;

        public int ErrorCount => _errorCount;

        public string Message => _tracker?.GetStatusMessage() ?? string.Empty;

        public bool CancelRequested => _cancelRequested;

        public bool IsActive() => _tracker?.IsActive() ?? false;

        public void Cancel()
        {
            _cancelRequested = true;
            _tracker?.Cancel();
            MarkChange();
        }

        internal void MarkChange()
        {
            // Each mark moves LastChange, even within one tick of the clock (the end follows the last row).
            DateTime now = DateTime.Now;
            _lastChange = (_lastChange >= now) ? _lastChange.Value.AddTicks(1) : now;
        }

        internal void Attach(ITracker tracker)
        {
            _tracker = tracker;
        }

        public void SetRowCount(int rowCount)
        {
            Interlocked.Exchange(ref _rowCount, rowCount);
            MarkChange();
        }

        internal void AddError()
        {
            Interlocked.Increment(ref _errorCount);
            MarkChange();
        }
    }
}
