/*
 * Plain holder for status tallies that OperationHandleCollection.CheckStatus fills on each poll,
 * with Reset to zero them and Add to sum another report into this one.
 */
using System;

namespace DataTools.WPFGUI.Model
{
  public class StatusReport
  {
    private Int32? _activeCount;
    private Int32  _runningCount;
    private Int32  _pendingCount;
    private Int32  _completeCount;
    private Int32  _erroredCount;

    public Int32? ActiveCount
    {
      get { return _activeCount; }
      set { _activeCount = value; }
    }

    public Int32 RunningCount
    {
      get { return _runningCount; }
      set { _runningCount = value; }
    }

    public Int32 PendingCount
    {
      get { return _pendingCount; }
      set { _pendingCount = value; }
    }

    public Int32 CompleteCount
    {
      get { return _completeCount; }
      set { _completeCount = value; }
    }

    public Int32 ErroredCount
    {
      get { return _erroredCount; }
      set { _erroredCount = value; }
    }


    /// <summary>
    /// ActiveCount goes back to null, not 0.
    /// </summary>
    public void Reset()
    {
      _activeCount    = null;
      _runningCount   = 0;
      _pendingCount   = 0;
      _completeCount  = 0;
      _erroredCount   = 0;
    }

    /// <summary>
    /// Nullable addition gives null if either side is null, so 3 plus null is null. After Reset,
    /// ActiveCount stays null through any Add.
    /// </summary>
    public void Add(StatusReport statusReport)
    {
      _activeCount    = _activeCount    + statusReport.ActiveCount;
      _runningCount   += statusReport.RunningCount;
      _pendingCount   += statusReport.PendingCount;
      _completeCount  += statusReport.CompleteCount;
      _erroredCount   += statusReport.ErroredCount;
    }
  }
}
