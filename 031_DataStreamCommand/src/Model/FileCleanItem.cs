/*
 * Wraps one source/target descriptor pair for a clean run, holds the task queued for it, and turns
 * the pair's conflict state and that task's progress into a status and a message. The conflict
 * state is fixed at construction. Only pairs whose state is Clear get a task from QueueTask, so
 * for conflicted pairs the tracker stays null and Status and Message come from the conflict alone.
 * Status and Message read the tracker each time they are called, so they show live progress while
 * the job manager runs and the final result after it stops.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Constant;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using static WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using System;
using System.Text;
using ActionStatus = WelmeLio.Core.Architecture.AsyncWorker.ActionState.Status;

namespace DataStream.Command.Model
{
    public class FileCleanItem
    {
        private readonly ISourceDescriptor _sourceDescriptor;
        private readonly ITargetDescriptor _targetDescriptor;
        private readonly ConflictState _conflictState;
        /// <summary>
        /// Null until QueueTask queues a task, and it stays null for conflicted pairs; Status and
        /// Message both handle the null case.
        /// </summary>
        private DataCleanTracker _trackerTask = null;

        public FileCleanItem(DescriptorPair descriptorPair)
        {
            _sourceDescriptor = descriptorPair.Source;
            _targetDescriptor = descriptorPair.Target;
            _conflictState = descriptorPair.StateConflict;
        }

        public ISourceDescriptor Source { get { return _sourceDescriptor; } }

        public ITargetDescriptor Target { get { return _targetDescriptor; } }

        public ConflictState StateConflict { get { return _conflictState; } }

        public String SourceName { get { return _sourceDescriptor.Name; } }

        public String SourceLocation { get { return _sourceDescriptor.Location; } }

        /// <summary>
        /// A pair may have no target, so the display properties fall back to a placeholder or an
        /// empty string instead of dereferencing null.
        /// </summary>
        public String TargetName { get { return (_targetDescriptor != null) ? _targetDescriptor.Name : "[No Target]"; } }

        public String TargetLocation { get { return (_targetDescriptor != null) ? _targetDescriptor.LocationName : String.Empty; } }

        /// <summary>
        /// Null when there is no conflict and no task has been queued. A finished task that logged
        /// any row errors reports Error even if it completed: Complete with ErrorCount 2 gives
        /// Error. An unfinished task reports its own status unchanged.
        /// </summary>
        public Status? Status
        {
            get
            {
                switch (StateConflict)
                {
                    case ConflictState.SourceSourceMatch:
                    case ConflictState.TargetClash:
                        return ActionStatus.Error;
                    default:
                        if ((_trackerTask != null) && (
                            (_trackerTask.Status == ActionStatus.Complete) ||
                            (_trackerTask.Status == ActionStatus.Abandoned) ||
                            (_trackerTask.Status == ActionStatus.Error)))
                        {
                            return _trackerTask.ErrorCount > 0 ? ActionStatus.Error : _trackerTask.Status;
                        }
                        else
                        {
                            return _trackerTask?.Status;
                        }
                }
            }
        }

        public String Message { get { return MakeStatusMessage(); } }

        /// <summary>
        /// Queues a task only when the pair has no conflict; otherwise it returns the current
        /// tracker, which is null unless it was set earlier. Calling this twice on a clear pair
        /// queues a second task and drops the reference to the first.
        /// </summary>
        public DataCleanTracker QueueTask(JobExecuteManager jobExecuteManager, DataCleanExecutor cleanerExecutor)
        {
            if (StateConflict == ConflictState.Clear)
            {
                _trackerTask = jobExecuteManager.QueueCleanTask(Source, Target, cleanerExecutor);
            }

            return _trackerTask;
        }

        public void Cancel()
        {
            _trackerTask?.Cancel();
        }

        /// <summary>
        /// Uses the conflict text if there is a conflict, otherwise builds text from the tracker.
        /// For example, Complete with RowCount 120 and ErrorCount 3 gives "Complete at 120, 3 row
        /// errors". The Error status shows the tracker's message instead of a row count.
        /// </summary>
        private String MakeStatusMessage()
        {
            switch (StateConflict)
            {
                case ConflictState.SourceSourceMatch:
                    return $"The source and target are the same";

                case ConflictState.TargetClash:
                    return $"'{Target.Name}' is used by more than one source";
            }

            if (_trackerTask == null)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();
            bool appendRowCount = false;
            switch (_trackerTask.Status)
            {
                case ActionStatus.Executing:
                    sb.Append("Processing row ");
                    appendRowCount = true;
                    break;
                case ActionStatus.Abandoned:
                    sb.Append("Canceled at ");
                    appendRowCount = true;
                    break;
                case ActionStatus.Complete:
                    sb.Append("Complete at ");
                    appendRowCount = true;
                    break;
                case ActionStatus.Error:
                    sb.Append("Error: ");
                    sb.Append(_trackerTask.Message);
                    break;
                default:
                    sb.Append(_trackerTask.Message);
                    break;
            }

            if (appendRowCount)
            {
                sb.Append(_trackerTask.RowCount);
            }

            if (_trackerTask.ErrorCount > 0)
            {
                // The separator is added only when text comes before the error count, so a message
                // with only errors starts with the number.
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(_trackerTask.ErrorCount);
                sb.Append(" row errors");
            }

            return sb.ToString();
        }
    }
}
