/*
 * Runs queued monitored background tasks through a ThreadQueue, and returns to each caller the
 * monitor of the task it queued. Every Start method wraps its argument in a task, pushes the task
 * onto Task_List and calls CoordinateRunningState. That method starts the thread only while
 * Enabled is set and tasks are waiting, and stops it otherwise. OnIdle also requests a stop once
 * the list is empty.
 */
using System;
using System.Threading;
using WelmeLio.Core.Threading.Executor;

namespace WelmeLio.Core.Threading.Background
{
  public class ThreadBackground<TExe> : ThreadQueue<TaskMonitored, TExe>
    where TExe : Executor<TaskMonitored>
  {
    /// <summary>
    /// When false, pushed tasks stay queued and the thread is not started.
    /// </summary>
    private Boolean _bEnabled;

    public ThreadBackground() : this(true) {}

    public ThreadBackground(Boolean bRunThread)
    {
      Thread_Priority = ThreadPriority.AboveNormal;
      _bEnabled = bRunThread;
    }

    public Boolean Enabled
    {
      //-------------------------------------------
      get
      {
        lock (SyncObject)
        {
          return _bEnabled;
        }
      }

      //-------------------------------------------
      set
      {
        //Initialisation here to prevent compiler warning
        Boolean bUpdateState = false;

        lock (SyncObject)
        {
          // Only a real change triggers coordination, which runs after the lock is released.
          if (_bEnabled != value)
          {
            _bEnabled = value;
            bUpdateState = true;
          }
        }

        if (bUpdateState)
          CoordinateRunningState();
      }
    }

    /// <summary>
    /// Returns at once with the task's monitor; the task may still be queued.
    /// </summary>
    public IMonitored StartEmbedded(IBackgroundTask background)
    {
      TaskMonitoredEmbedded tme = new TaskMonitoredEmbedded(background);

      //Add the Task
      Task_List.Push(tme);
      CoordinateRunningState();

      return tme.Monitor;
    }

    public IMonitored StartCallback(BackgroundTaskDelegate backgroundTaskDelegate)
    {
      TaskMonitoredCallback tmc = new TaskMonitoredCallback(backgroundTaskDelegate);

      //Add the Task
      Task_List.Push(tmc);
      CoordinateRunningState();

      return tmc.Monitor;
    }

    public IMonitored StartCallback<TParameter>(BackgroundTaskDelegate<TParameter> backgroundTaskDelegate,
      TParameter tParameter)
    {
      TaskMonitoredCallbackParam<TParameter> tmc =
        new TaskMonitoredCallbackParam<TParameter>(backgroundTaskDelegate, tParameter);

      //Add the Task
      Task_List.Push(tmc);
      CoordinateRunningState();

      return tmc.Monitor;
    }

    public IMonitored StartCallback<TInput, TOutput>(BackgroundTaskDelegate<TInput, TOutput> backgroundTaskDelegate,
      TInput tInput, TOutput tOutput)
    {
      TaskMonitoredCallbackIO<TInput, TOutput> tmc =
        new TaskMonitoredCallbackIO<TInput, TOutput>(backgroundTaskDelegate, tInput, tOutput);

      //Add the Task
      Task_List.Push(tmc);
      CoordinateRunningState();

      return tmc.Monitor;
    }

    protected override int OnIdle()
    {
      if (Task_List.Count == 0)
        Thread_Stop();

      return base.OnIdle();
    }

    private void CoordinateRunningState()
    {
      // Enabled is read through its locked getter, so the check uses the current flag.
      if (Enabled && Task_List.Count > 0)
        Thread_Start();
      else
        Thread_Stop();
    }
  }
}
