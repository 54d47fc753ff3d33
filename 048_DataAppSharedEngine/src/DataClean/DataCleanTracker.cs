using System.Threading;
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

        public DataCleanTracker()
        {
        }

        public ActionState.Status Status => _tracker?.Status ?? ActionState.Status.Queued;

        public int RowCount => _rowCount;

        public int ErrorCount => _errorCount;

        public string Message => _tracker?.GetStatusMessage() ?? string.Empty;

        public bool CancelRequested => _cancelRequested;

        public bool IsActive() => _tracker?.IsActive() ?? false;

        public void Cancel()
        {
            _cancelRequested = true;
            _tracker?.Cancel();
        }

        internal void Attach(ITracker tracker)
        {
            _tracker = tracker;
        }

        internal void SetRowCount(int rowCount)
        {
            Interlocked.Exchange(ref _rowCount, rowCount);
        }

        internal void AddError()
        {
            Interlocked.Increment(ref _errorCount);
        }
    }
}
