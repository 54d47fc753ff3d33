/*
 * Tracks one group of file clean handles and rolls their states up into counts and one overall
 * status for the UI. CheckStatus is the refresh step: it tallies every handle, moves finished
 * handles that just changed to the end, updates the count properties and adds its tally to a
 * caller's report. The purge and cancel methods remove or stop handles, and the title combines the
 * source name with the creation time.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using System;
using System.Text;

namespace DataStream.WPFGUI.Model
{
    public class FileCleanHandleCollection : BoundCollection<FileCleanHandle>
    {
        private readonly string _sourceName;
        /// <summary>
        /// Null when nothing is pending or running, otherwise their sum; IsProcessing depends only
        /// on whether it has a value.
        /// </summary>
        private int? _activeCount;
        private int _runningCount;
        private int _pendingCount;
        private int _completeCount;
        private int _erroredCount;

        private readonly DateTime _groupCreated = DateTime.Now;
        private bool _isExpanded = true;

        /// <summary>
        /// Reused scratch tally, cleared at the start of each CheckStatus so counts never carry
        /// over between refreshes.
        /// </summary>
        private readonly StatusReport _statusReport = new StatusReport();

        internal FileCleanHandleCollection(string sourceName)
        {
            _sourceName = sourceName;
        }

        /// <summary>
        /// Title to display in the UI
        /// </summary>
        public string Title
        {
            get => MakeTitle(); 
        }

        public string SourceName => _sourceName;

        public DateTime GroupCreated => _groupCreated;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetAndNotify(ref _isExpanded, value); }
        }

        public bool HaveHandles
        {
            get
            {
                if (base.Count > 0)
                    return true;

                return false;
            }
        }

        #region Status

        public ActionState.Status Status
        {
            get => GetStatus();
        }

        /// <summary>
        /// Priority is Running, then Pending, then Errored, then Complete, using counts from the
        /// last CheckStatus, and an empty group counts as Complete. For example, 0 running, 1
        /// pending and 3 errored give Pending.
        /// </summary>
        private ActionState.Status GetStatus()
        {
            if (base.Count == 0)
                return ActionState.Status.Complete;

            if (_runningCount > 0)
                return ActionState.Status.Running;

            if (_pendingCount > 0)
                return ActionState.Status.Pending;

            if (_erroredCount > 0)
                return ActionState.Status.Errored;

            return ActionState.Status.Complete;
        }

        public InvertableBool IsProcessing
        {
            get => _activeCount != null;
        }

        public int? ActiveCount
        {
            get => _activeCount;
            private set
            {
                // IsProcessing and Status are computed with no notifying setter of their own, so a
                // change in the active count raises both here.
                if (SetAndNotify(ref _activeCount, value))
                {
                    RaisePropertyChanged(nameof(IsProcessing));

                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        public int RunningCount
        {
            get => _runningCount;
            private set
            {
                SetAndNotify(ref _runningCount, value);
            }
        }

        public int PendingCount
        {
            get => _pendingCount;
            private set
            {
                SetAndNotify(ref _pendingCount, value);
            }
        }

        public int CompleteCount
        {
            get => _completeCount;
            private set
            {
                SetAndNotify(ref _completeCount, value);
            }
        }

        public int ErroredCount
        {
            get => _erroredCount;
            private set
            {
                SetAndNotify(ref _erroredCount, value);
            }
        }

        /// <summary>
        /// Returns true only when the overall status differs from before the refresh. An empty
        /// group returns false at once, leaving the counts and the caller's report untouched.
        /// </summary>
        public bool CheckStatus(StatusReport statusReport)
        {
            if (base.Count == 0)
                return false;

            int ix = 0, items = base.Count;
            // Read before the counts are replaced, so it reflects the previous refresh.
            var original = GetStatus();

            _statusReport.Reset();

            while (ix < items)
            {
                var item = base[ix];

                bool hasChanged = item.CheckChanged(false);

                bool allowUpdate = false;
                // Pending and Refresh count as pending, and BufferComplete counts as complete
                // without allowing a move. Complete, and any state not listed, counts as complete
                // and may move.
                switch (item.Status)
                {
                    case ActionState.Status.Pending:
                    case ActionState.Status.Refresh:
                        _statusReport.PendingCount++;
                        break;

                    case ActionState.Status.Running:
                        _statusReport.RunningCount++;
                        break;

                    case ActionState.Status.BufferComplete:
                        _statusReport.CompleteCount++;
                        break;

                    case ActionState.Status.Complete:
                    default:
                        allowUpdate = true;
                        _statusReport.CompleteCount++;
                        break;

                    case ActionState.Status.Errored:
                        _statusReport.ErroredCount++;
                        break;
                }

                // Shift from view
                if (hasChanged && allowUpdate)
                {
                    // A completed handle that just changed goes to the end, and items shrinks so
                    // the loop stops before reaching it again. ix stays put because the next
                    // handle now sits at ix. Example: [A done and changed, B running, C pending]
                    // becomes [B, C, A], with A counted once.
                    this.RemoveAt(ix);
                    this.Insert(base.Count, item);

                    items -= 1;
                }
                else
                {
                    ix++;
                }
            }

            // Example: 2 pending and 1 running give ActiveCount 3 below, while none of either sets
            // it to null, which turns IsProcessing false.
            RunningCount = _statusReport.RunningCount;
            PendingCount = _statusReport.PendingCount;
            CompleteCount = _statusReport.CompleteCount;
            ErroredCount = _statusReport.ErroredCount;

            // Setting the processing state in the view
            if (_statusReport.PendingCount > 0 || _statusReport.RunningCount > 0)
                ActiveCount = _statusReport.PendingCount + _statusReport.RunningCount;
            else
                ActiveCount = null;

            // Adds this group's counts into the caller's total, so one report can cover every
            // group.
            statusReport.Add(_statusReport);

            if (original != Status)
            {
                // The status can move with the active count unchanged (one pending item starts).
                RaisePropertyChanged(nameof(Status));
                // A group that starts running is expanded and one that reaches Complete collapses;
                // Pending and Errored leave IsExpanded as it was.
                switch (Status)
                {
                    case ActionState.Status.Running:
                        IsExpanded = true;
                        break;

                    case ActionState.Status.Complete:
                        IsExpanded = false;
                        break;
                }

                return true;
            }
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes every handle that ActionState counts as successful and returns true when nothing
        /// is left, which the owning group uses to drop this collection.
        /// </summary>
        public bool PurgeComplete()
        {
            int ix = 0;
            while (ix < base.Count)
            {
                // The index advances only when nothing was removed, because RemoveAt shifts the
                // next handle into slot ix.
                if (ActionState.IsSucessful(base[ix].Status))
                    RemoveAt(ix);
                else
                    ix++;
            }

            return base.Count == 0;
        }


        public bool PurgeErrored()
        {
            int ix = 0;
            while (ix < base.Count)
            {
                if (ActionState.IsErrored(base[ix].Status))
                    RemoveAt(ix);
                else
                    ix++;
            }

            return base.Count == 0;
        }

        /// <summary>
        /// Cancel all jobs in list
        /// </summary>
        /// <returns>True if any actions were cancelled</returns>
        public bool CancelProcess(JobExecuteManager jobExecuteManager)
        {
            int cancelCount = 0;
            for (int ix = 0; ix < base.Count; ix++)
            {
                var item = base[ix];

                // Handles that report a cancel are re-read at once with forceUpdate instead of
                // waiting for the next CheckStatus.
                if (item.Cancel(jobExecuteManager))
                {
                    item.CheckChanged(forceUpdate: true);
                    cancelCount++;
                }
            }

            return cancelCount > 0;
        }

        /// <summary>
        /// Example: source "Import" created at 9:05:03 gives "Started from Import at 09:05:03"; a
        /// null or empty source gives "Started from at 09:05:03".
        /// </summary>
        private string MakeTitle()
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(_sourceName) == false)
            {
                sb.Append("Started from ");
                sb.Append(_sourceName);
                sb.Append(" at ");
            }
            else
                sb.Append("Started from at ");

            sb.AppendFormat("{0:00}:{1:00}:{2:00}", _groupCreated.Hour, _groupCreated.Minute, _groupCreated.Second);
            return sb.ToString();
        }
        #endregion
    }
}
