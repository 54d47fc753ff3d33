/*
 * Keeps the list of operation handles and status counts that CheckStatus refreshes on each poll.
 * CheckStatus asks every handle for changes, tallies them into a StatusReport the caller supplies,
 * and moves newly finished handles to the end. It then copies the tallies into the notifying count
 * properties. ActiveCount is null when nothing is pending or running, and that null drives
 * IsProcessing. The purge and cancel methods each work over the whole list.
 */
using System;
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Collections.Interfaces;

namespace DataTools.WPFGUI.Model
{
  public class OperationHandleCollection : BoundCollection<OperationHandle>
  {
    private Int32? _activeCount;
    private Int32  _runningCount;
    private Int32  _pendingCount;
    private Int32  _completeCount;
    private Int32  _erroredCount;

    internal OperationHandleCollection()
    {
    }

    public Boolean HaveHandles
    {
      get
      {
        if (this.Count > 0)
          return true;

        return false;
      }
    }

    /// <summary>
    /// Derived from the counts of the last CheckStatus, not from live handles. Running comes first,
    /// then pending, then errored, then complete. An empty list counts as Complete.
    /// </summary>
    public ActionState.Status Status
    {
      get
      {
        if (this.Count == 0)
          return ActionState.Status.Complete;

        if (_runningCount > 0)
          return ActionState.Status.Executing;

        if (_pendingCount > 0)
          return ActionState.Status.Pending;

        if (_erroredCount > 0)
          return ActionState.Status.Error;

        return ActionState.Status.Complete;
      }
    }

    public InvertableBool IsProcessing => (InvertableBool) (_activeCount != null);

    public Int32? ActiveCount
    {
      get { return _activeCount; }
      private set
      {
        // IsProcessing and Status are raised only when ActiveCount actually changes.
        if (this.SetAndNotify(ref _activeCount, value))
        {
          RaisePropertyChanged("IsProcessing");
          RaisePropertyChanged("Status");
        }
      }
    }

    public Int32 RunningCount
    {
      get { return _runningCount; }
      private set { this.SetAndNotify(ref _runningCount, value); }
    }

    public Int32 PendingCount
    {
      get { return _pendingCount; }
      private set { this.SetAndNotify(ref _pendingCount, value); }
    }

    public Int32 CompleteCount
    {
      get { return _completeCount; }
      private set { this.SetAndNotify(ref _completeCount, value); }
    }

    public Int32 ErroredCount
    {
      get { return _erroredCount; }
      private set { this.SetAndNotify(ref _erroredCount, value); }
    }

    /// <summary>
    /// Always returns false. An empty list leaves the counts and the report untouched.
    /// </summary>
    public Boolean CheckStatus(StatusReport statusReport)
    {
      if (this.Count == 0)
        return false;

      var i                = 0;
      var tmTaskCount      = this.Count;
      var tmStatus         = this.Status;

      // Cleared so the report holds only this pass's tallies.
      statusReport.Reset();
      while (i < tmTaskCount)
      {
        var operationHandle = this[i];
        var isChanged       = operationHandle.CheckChanged(false);
        var sortToLast      = false;
        // Preparing counts as pending, and Canceled counts as complete but stays in place. Only
        // the default case, such as Complete, is marked to move to the end.
        switch (operationHandle.Status)
        {
          case ActionState.Status.Pending:
          case ActionState.Status.Preparing: statusReport.PendingCount++; break;
          case ActionState.Status.Executing:  statusReport.RunningCount++; break;

          case ActionState.Status.Canceled: statusReport.CompleteCount++;
            break;

          default:
            sortToLast = true;
            statusReport.CompleteCount++;
            break;
          case ActionState.Status.Error: statusReport.ErroredCount++; break;
        }

        // The handle is moved only if it changed on this poll. tmTaskCount drops so the moved
        // handle is not visited again, and i stays put to look at the item that shifted into its
        // slot. For example, [A done, B, C] becomes [B, C, A], and the loop stops after C.
        if (isChanged && sortToLast)
        {
          this.RemoveAt(index: i);
          this.Insert(this.Count, operationHandle);
          tmTaskCount--;
        }
        else
        {
          i++;
        }
      }

      RunningCount   = statusReport.RunningCount;
      PendingCount   = statusReport.PendingCount;
      CompleteCount  = statusReport.CompleteCount;
      ErroredCount   = statusReport.ErroredCount;

      // For example, 2 pending and 1 running give an ActiveCount of 3. With none of either it is
      // null.
      if (statusReport.PendingCount > 0 || statusReport.RunningCount > 0)
      {
        ActiveCount = statusReport.PendingCount + statusReport.RunningCount;
      }
      else
      {
        ActiveCount = null;
      }

      return false;
    }

    /// <summary>
    /// The index moves on only when nothing was removed, so no handle is skipped. Returns true if
    /// the list ends up empty.
    /// </summary>
    public Boolean PurgeComplete()
    {
      var i = 0;
      while (i < this.Count)
      {
        if (ActionState.IsSucessful(this[i].Status))
        {
          this.RemoveAt(i);
        }
        else
        {
          i++;
        }
      }

      return this.Count == 0;
    }

    /// <summary>
    /// Same walk as PurgeComplete, but it removes the statuses that ActionState.IsErrored accepts.
    /// </summary>
    public Boolean PurgeErrored()
    {
      var i = 0;
      while (i < this.Count)
      {
        if (ActionState.IsErrored(this[i].Status))
        {
          this.RemoveAt(i);
        }
        else
        {
          i++;
        }
      }
      return this.Count == 0;
    }

    /// <summary>
    /// Cancels every unfinished handle and forces its notifications. Returns true if at least one
    /// was canceled.
    /// </summary>
    public Boolean CancelProcess(JobExecuteManager jobExecuteManager)
    {
      var iChanges = 0;
      for (var i = 0; i < this.Count; i++)
      {
        var tracker = this[i];
        if (tracker.Cancel(jobExecuteManager))
        {
          tracker.CheckChanged(true);
          iChanges++;
        }
      }

      return iChanges > 0;
    }
  }
}
