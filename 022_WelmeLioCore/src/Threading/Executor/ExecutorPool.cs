/*
 * Runs tasks on a list of ThreadWorker objects that serve one task manager. The manager first
 * calls CheckAvailable, which grows or trims the list to the smaller of RequiredThreads and the
 * queued task count. ExecuteTask then gives the task to the first worker that accepts it. Workers
 * report back through the Worker_ methods. On completion the used count is recomputed, and the
 * manager is notified and woken. _objLock guards the list, and AbandonActivity releases it briefly
 * while workers wind down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WelmeLio.Core.Threading.Executor
{
  public class ExecutorPool<TRun> : Executor<TRun> where TRun : class, ITask
  {
    private readonly ITaskManager _manOwner;
    private readonly object _objLock = new object();
    private readonly List<ThreadWorker<TRun>> _lstWorkers = new List<ThreadWorker<TRun>>();
    private ThreadPriority _tpPriority = ThreadPriority.BelowNormal;
    /// <summary>
    /// Defaults to twice the processor count; for example, 8 cores give 16 workers at most.
    /// </summary>
    private int _intRequiredThreads = Environment.ProcessorCount * 2;
    /// <summary>
    /// Incremented on each assignment and recounted from the workers on each completion.
    /// </summary>
    private int _intUsedThreads;

    private ExecutorPool(ITaskManager manOwner)
    {
      _manOwner = manOwner;
    }

    public override ThreadPriority ThreadPriority
    {
      get
      {
        lock (_objLock)
        {
          return _tpPriority;
        }
      }
      set
      {
        lock (_objLock)
        {
          // The new priority is pushed to existing workers; workers created later receive it in
          // _CheckWorkerCount.
          if (_tpPriority != value)
          {
            _tpPriority = value;

            for (int ii = 0; ii < _lstWorkers.Count; ii++)
            {
              ThreadWorker<TRun> twWorker = _lstWorkers[ii];
              twWorker.Priority = _tpPriority;
            }
          }
        }
      }
    }

    public int RequiredThreads
    {
      get
      {
        lock (_objLock)
        {
          return _intRequiredThreads;
        }
      }
      set
      {
        lock (_objLock)
        {
          // Values below 1 are ignored without error.
          if (value >= 1)
            _intRequiredThreads = value;
        }
      }
    }

    public override int AvailableThreads
    {
      get
      {
        lock (_objLock)
        {
          // Returns the configured maximum, not the number of idle workers.
          return _intRequiredThreads;
        }
      }
    }

    public int UsedThreads
    {
      get
      {
        lock (_objLock)
        {
          return _intUsedThreads;
        }
      }
    }

    public int Count
    {
      get
      {
        lock (_objLock)
        {
          return _lstWorkers.Count;
        }
      }
    }

    public ThreadWorker<TRun> this[int intIndex]
    {
      get
      {
        lock (_objLock)
        {
          return _lstWorkers[intIndex];
        }
      }
    }

    internal ITaskManager Manager
    {
      get { return _manOwner; }
    }

    public Boolean HasFreeThread()
    {
      lock (_objLock)
      {
        return _intUsedThreads < _intRequiredThreads;
      }
    }

    public override Boolean HasTask(Predicate<TRun> predTest)
    {
      lock (_objLock)
      {
        for (int ii = 0; ii < _lstWorkers.Count; ii++)
        {
          ThreadWorker<TRun> twWorker = _lstWorkers[ii];
          if (twWorker.HasTask(predTest))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Every worker is asked, not just the first match; the result is true if at least one
    /// abandoned a task.
    /// </summary>
    public override Boolean AbandonTask(Predicate<TRun> predTest)
    {
      int ii, jj;

      lock (_objLock)
      {
        for (ii = 0, jj = 0; ii < _lstWorkers.Count; ii++)
        {
          ThreadWorker<TRun> twWorker = _lstWorkers[ii];
          if (twWorker.AbandonTask(predTest))
            jj++;
        }

        return jj > 0;
      }
    }

    internal static Executor<TRun> Create(ITaskManager manOwner)
    {
      return new ExecutorPool<TRun>(manOwner);
    }

    /// <summary>
    /// Checks for the availability of a task thread
    /// </summary>
    /// <returns>true if an idle worker thread is found</returns>
    /// <remarks>Creates resources for upcoming tasks</remarks>
    internal override Boolean CheckAvailable(int intTasksQueued)
    {
      //Access securly the store object
      lock (_objLock)
      {
        // The list is resized before searching. For example, with 16 required and 3 queued the
        // target is 3 workers. The method then returns true at the first worker without a task.
        int ii = 0;

        //Should we bother creating resources if we can not do anything with it?
        _CheckWorkerCount(_intRequiredThreads, intTasksQueued);

        for (; ii < _lstWorkers.Count; ii++)
        {
          //Is this thread idle?
          if (!_lstWorkers[ii].HasTask())
            return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Invoked when a specific task processor has been assigned a task
    /// </summary>
    /// <param name="tskAssign">The task to be executed</param>
    /// <returns>True if a suitable worker was found, false if all workers appear busy</returns>
    /// <remarks>Should be proceeded by a call to CheckAvailable</remarks>
    internal override Boolean ExecuteTask(TRun tskAssign)
    {
      //Access securly the store object
      lock (_objLock)
      {
        // Workers are tried in list order, and the first whose AssignTask returns true takes the
        // task.
        for (int ii = 0; ii < _lstWorkers.Count; ii++)
        {
          ThreadWorker<TRun> twWorker = _lstWorkers[ii];
          if (twWorker.AssignTask(tskAssign))
          {
            //Track task execution
            _intUsedThreads++;

            return true;
          }
        }

        return false;
      }
    }

    internal override void AbandonActivity()
    {
      int ii;

      //Access securly the store object
      lock (_objLock)
      {
        // A target of zero removes every worker without a task, with no 15-second grace because 0
        // < 0 is false. The loop repeats while busy workers remain.
        while (_CheckWorkerCount(0, 0) > 0)
        {
          for (ii = 0; ii < _lstWorkers.Count; ii++)
          {
            ThreadWorker<TRun> twWorker = _lstWorkers[ii];
            twWorker.AbandonTask();
          }

          try
          {
            Monitor.Exit(_objLock);
            // The lock is released so worker threads can take it, for example in
            // Worker_SignalTaskComplete. The wait grows with the list size, because ii ends equal
            // to the count; 3 workers sleep 55 ms.
            Thread.Sleep(25 + (ii * 10));
          }
          finally
          {
            Monitor.Enter(_objLock);
          }
        }
      }
    }

    internal void Worker_SignalTaskStarting(ITask task)
    {
      _manOwner.TaskStarting(task);
    }

    /// <summary>
    /// Called by a worker to relay an error from the test
    /// </summary>
    /// <param name="expError">An exception object describing the exception</param>
    internal void Worker_ReportError(Exception expError)
    {
      _manOwner.ReportError(expError);
    }

    internal void Worker_SignalTaskComplete(ITask task)
    {
      lock (_objLock)
      {
        // Recounting from the workers, instead of decrementing, keeps the counter equal to the
        // number of workers that still hold a task.
        UpdateUsageCount();
      }

      try
      {
        _manOwner.TaskComplete(task);
      }
      catch (Exception expError)
      {
        // Manager errors are reported, so WakeManager still runs.
        _manOwner.ReportError(expError);
      }

      _manOwner.WakeManager();
    }

    /// <summary>
    /// Returns the worker count after adjustment. A task count of -1 means the list is sized by the
    /// thread count alone.
    /// </summary>
    private int _CheckWorkerCount(int intThreadCount, int intTaskCount)
    {
      int intRequired = intThreadCount;
      // For example, (16, 3) gives 3 and (16, -1) gives 16.
      if (intTaskCount != -1)
        intRequired = Math.Min(intThreadCount, intTaskCount);

      if (_lstWorkers.Count != intRequired)
      {
        ThreadWorker<TRun> twWorker;
        int ii;
        Boolean bHasTask;
        TimeSpan tsReclaim = TimeSpan.FromSeconds(15.0);

        while (_lstWorkers.Count < intRequired)
        {
          twWorker = new ThreadWorker<TRun>(this);
          twWorker.Priority = _tpPriority;

          _lstWorkers.Add(twWorker);
        }

        // ii advances only past kept workers, because RemoveAt shifts the next worker into slot
        // ii.
        for (ii = 0; _lstWorkers.Count > intRequired && ii < _lstWorkers.Count; )
        {
          twWorker = _lstWorkers[ii];
          bHasTask = twWorker.HasTask();

          // When tasks are fewer than threads, an idle worker whose last action was under 15
          // seconds ago is kept, so a short lull does not dispose it. A worker idle for 10 s is
          // kept; one idle for 20 s is removed.
          if (!bHasTask && intTaskCount < intThreadCount)
            bHasTask = twWorker.LastAction.Age < tsReclaim;

          if (bHasTask)
            ii++;
          else
          {
            _lstWorkers.RemoveAt(ii);
            twWorker.Dispose();
            twWorker = null;
          }
        }
      }

      return _lstWorkers.Count;
    }

    private void UpdateUsageCount()
    {
      int ii = 0;
      // The counter is reset before the workers holding a task are counted.
      _intUsedThreads = 0;
      for (; ii < _lstWorkers.Count; ii++)
      {
        if (_lstWorkers[ii].HasTask())
          _intUsedThreads++;
      }
    }
  }
}
