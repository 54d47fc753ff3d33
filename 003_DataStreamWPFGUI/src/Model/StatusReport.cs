/*
 * Mutable tally of handle counts by state. FileCleanHandleCollection.CheckStatus fills it, Add
 * sums one report into another across groups, and Reset returns it to empty.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using WelmeLio.Core.Architecture.AsyncWorker;

namespace DataStream.WPFGUI.Model
{
    public class StatusReport
    {
        private int? _activeCount;
        private int _runningCount;
        private int _pendingCount;
        private int _completeCount;
        private int _erroredCount;

        public int? ActiveCount
        {
            get => _activeCount;
            set => _activeCount = value;
        }
        public int RunningCount
        {
            get => _runningCount;
            set => _runningCount = value;
        }

        public int PendingCount
        {
            get => _pendingCount;
            set => _pendingCount = value;
        }
        public int CompleteCount
        {
            get => _completeCount;
            set => _completeCount = value;
        }

        public int ErroredCount
        {
            get => _erroredCount;
            set => _erroredCount = value;
        }

        /// <summary>
        /// ActiveCount goes back to null rather than zero, while the other counts return to 0.
        /// </summary>
        public void Reset()
        {
            _activeCount = null;
            _runningCount = 0;
            _pendingCount = 0;
            _completeCount = 0;
            _erroredCount = 0;
        }

        /// <summary>
        /// Adds the other report's counts into this one and leaves the other unchanged; for
        /// example, 1 running here plus 2 there gives 3. ActiveCount follows nullable arithmetic,
        /// so it stays null while either side is null.
        /// </summary>
        public void Add(StatusReport statusReport)
        {
            _activeCount = _activeCount + statusReport.ActiveCount;
            _runningCount += statusReport.RunningCount;
            _pendingCount += statusReport.PendingCount;
            _completeCount += statusReport.CompleteCount;
            _erroredCount += statusReport.ErroredCount;
        }
    }
}
