/*
 * Runs each task directly on the thread that calls ExecuteTask, one task at a time. It keeps a
 * reference to the task only while it runs, so other threads can test or abandon it. Priority is
 * delegated to the owner, which must be a ThreadBase. Exceptions from the task or from the owner's
 * TaskComplete are passed to the owner's ReportError instead of propagating.
 */
using System;
using System.Threading;

namespace WelmeLio.Core.Threading.Executor
{
  public class ExecutorThread<TRun> : Executor<TRun> where TRun : class, ITask
  {
    private readonly ITaskManager m_teOwner;
    private readonly object m_objLock = new object();

    private TRun m_trCurrentTask = default(TRun);

    private ExecutorThread(ITaskManager teOwner)
    {
      m_teOwner = teOwner;
    }

    public override ThreadPriority ThreadPriority
    {
      // The cast throws InvalidCastException if the owner is not a ThreadBase.
      get { return ((ThreadBase)m_teOwner).Thread_Priority; }
      set { ((ThreadBase)m_teOwner).Thread_Priority = value; }
    }

    public TRun CurrentTask
    {
      get
      {
        lock (m_objLock)
        {
          return m_trCurrentTask;
        }
      }
    }

    public override int AvailableThreads
    {
      get { return 0; }
    }

    public override Boolean HasTask(Predicate<TRun> predTest)
    {
      lock (m_objLock)
      {
        // The field is null while idle, so the predicate never receives null.
        if (m_trCurrentTask != null)
          return predTest(m_trCurrentTask);

        return false;
      }
    }

    public override Boolean AbandonTask(Predicate<TRun> predTest)
    {
      lock (m_objLock)
      {
        if (m_trCurrentTask != null && predTest(m_trCurrentTask))
        {
          try
          {
            // Abandon runs while m_objLock is held, so ExecuteTask cannot clear the task until
            // this call returns. It returns true even if Abandon throws.
            m_trCurrentTask.Abandon();
          }
          catch (Exception expError)
          {
            m_teOwner.ReportError(expError);
          }

          return true;
        }

        return false;
      }
    }

    internal static Executor<TRun> Create(ITaskManager teOwner)
    {
      return new ExecutorThread<TRun>(teOwner);
    }

    internal override Boolean CheckAvailable(int intTasksQueued)
    {
      // Always true, because ExecuteTask blocks until the task ends.
      return true;
    }

    internal override Boolean ExecuteTask(TRun trNewTask)
    {
      //Reference shared resources locally
      ITask tskCurrent = null;

      lock (m_objLock)
      {
        // Published under the lock so HasTask and AbandonTask can see it.
        m_trCurrentTask = trNewTask;
        tskCurrent = m_trCurrentTask;
      }

      m_teOwner.TaskStarting(tskCurrent);
      try
      {
        // The owner must also implement ITaskExecutor. A thrown exception is reported, so the task
        // is still cleared and TaskComplete still runs.
        tskCurrent.Execute(m_teOwner, (ITaskExecutor)m_teOwner);
      }
      catch (Exception expError)
      {
        m_teOwner.ReportError(expError);
      }

      lock (m_objLock)
      {
        // Cleared before TaskComplete, so the owner sees this executor as idle.
        m_trCurrentTask = null;
      }

      try
      {
        m_teOwner.TaskComplete(tskCurrent);
      }
      catch (Exception expError)
      {
        m_teOwner.ReportError(expError);
      }

      return true;
    }

    internal override void AbandonActivity()
    {
      ITask tskRunning = null;

      lock (m_objLock)
      {
        //Test for active Task
        tskRunning = m_trCurrentTask;
      }

      // Abandon runs after the lock is released, on the copy taken under it.
      if (tskRunning != null)
      {
        try
        {
          tskRunning.Abandon();
        }
        catch (Exception expError)
        {
          m_teOwner.ReportError(expError);
        }
      }
    }
  }
}
