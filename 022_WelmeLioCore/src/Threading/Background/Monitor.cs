/*
 * Tracks the progress and outcome of one background task, so that other threads can poll it or
 * wait on it. The status lives in a BackgroundState object. The name, progress, timestamps,
 * running flag and first error sit behind a private lock. The executor side writes these fields
 * through the IMonitor members, and the public members read them. Start moves the status to
 * Executing, and Complete, Abandon or UpdateError move it past Executing, which is the condition
 * WaitCompleted and Completed test for.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Specialised;
using WelmeLio.Core.Threading.Background;

namespace WelmeLio.Core.Threading.Background
{
  public class Monitor : IMonitored, IMonitor
  {
    public static MonitorEmpty Empty = new MonitorEmpty();

    /// <summary>
    /// Abandon asks this object to stop, but only when it implements IStoppableTask.
    /// </summary>
    private readonly object _objExecutor;
    private readonly object _objLock = new object();
    private string _strName = string.Empty;
    private string _strMessageTemplate = string.Empty;
    private TokenProcessor _tpMessage;
    private readonly BackgroundState _stStatus = new BackgroundState();
    /// <summary>
    /// Both values stay at -1 until an Initialise overload or UpdateProgress sets them.
    /// </summary>
    private int _intTaskPosition = -1;
    private int _intTaskSize = -1;
    private DateTime _dtCreated = DateTime.Now;
    private DateTime _dtLastChange = DateTime.MinValue;
    private bool _bRunning;
    /// <summary>
    /// Holds only the first reported error, because Complete and UpdateError leave an existing
    /// value in place.
    /// </summary>
    private Exception _expError;

    internal Monitor(Object objExecutor)
    {
      _objExecutor = objExecutor;
    }

    public String Name
    {
      get
      {
        lock (_objLock)
        {
          return _strName;
        }
      }
    }

    public BackgroundState.Status Status
    {
      // Read without _objLock, because the status is synchronised inside the BackgroundState
      // object.
      get { return _stStatus.State; }
    }

    public int TaskPosition
    {
      get
      {
        lock (_objLock)
        {
          return _intTaskPosition;
        }
      }
    }

    public int TaskSize
    {
      get
      {
        lock (_objLock)
        {
          return _intTaskSize;
        }
      }
    }

    public int Age
    {
      get
      {
        lock (_objLock)
        {
          // Gives milliseconds since construction, truncated by the cast; for example, 2.5 seconds
          // after creation it returns 2500.
          return (int)(DateTime.Now - _dtCreated).TotalMilliseconds;
        }
      }
    }

    public DateTime LastChange
    {
      get
      {
        lock (_objLock)
        {
          return _dtLastChange;
        }
      }
    }

    public Exception Error
    {
      get
      {
        lock (_objLock)
        {
          return _expError;
        }
      }
    }

    public Boolean IsExecuting()
    {
      lock (_objLock)
      {
        return _bRunning;
      }
    }

    public String GetStatusMessage()
    {
      lock (_objLock)
      {
        // Created lazily inside the lock, so only one processor exists; it resolves template
        // tokens against this monitor's own properties.
        if (_tpMessage == null)
          _tpMessage = new TokenProcessor(new ObjectTokenResolver(this));

        return _tpMessage.ResolveStringTokens(_strMessageTemplate, "#Missing#");
      }
    }

    public void Abandon()
    {
      // The status becomes Abandoned before the executor is asked to stop. An executor without
      // IStoppableTask keeps running, and only the flag and timestamp change.
      _stStatus.SetStateElevate(BackgroundState.Status.Abandoned);
      lock (_objLock)
      {
        IStoppableTask stTask = _objExecutor as IStoppableTask;
        if (stTask != null)
          stTask.Stop(this);

        _bRunning = false;
        _dtLastChange = DateTime.Now;
      }
    }

    public Boolean WaitCompleted(int intTimeout)
    {
      // Blocks for up to intTimeout until the status is Complete, Abandoned or Error, all of which
      // sort after Executing.
      return _stStatus.WaitForTest(delegate(BackgroundState.Status state) { return state > BackgroundState.Status.Executing; }, intTimeout);
    }

    public Boolean Completed()
    {
      return _stStatus.TestState(delegate(BackgroundState.Status state) { return state > BackgroundState.Status.Executing; });
    }

    public Boolean Sucessful()
    {
      // True only for Complete, so an abandoned or failed task counts as completed but not
      // successful.
      return _stStatus.TestState(BackgroundState.Status.Complete);
    }

    internal void Start()
    {
      _stStatus.State = BackgroundState.Status.Executing;

      lock (_objLock)
      {
        _dtLastChange = DateTime.Now;
        _bRunning = true;
      }
    }

    internal void Complete(Exception expError)
    {
      // Defaults to Complete and becomes Error whenever an exception is passed, even if an earlier
      // error was already stored.
      BackgroundState.Status stStatus = BackgroundState.Status.Complete;

      lock (_objLock)
      {
        if (expError != null)
        {
          if (_expError == null)
            _expError = expError;

          stStatus = BackgroundState.Status.Error;
        }

        _bRunning = false;
        _dtLastChange = DateTime.Now;
      }

      // The final status is applied after the lock is released.
      _stStatus.SetStateElevate(stStatus);
    }

    #region IMonitor Members

    Boolean IMonitor.IsExecuting()
    {
      lock (_objLock)
      {
        return _bRunning;
      }
    }

    /// <summary>
    /// Sets both name and size and stamps LastChange; the two other overloads set one of these
    /// each.
    /// </summary>
    void IMonitor.Initialise(String strName, int intTaskSize)
    {
      lock (_objLock)
      {
        _strName = strName;
        _intTaskSize = intTaskSize;
        _dtLastChange = DateTime.Now;
      }
    }

    void IMonitor.Initialise(String strName)
    {
      lock (_objLock)
      {
        _strName = strName;
        _dtLastChange = DateTime.Now;
      }
    }

    void IMonitor.Initialise(int intTaskSize)
    {
      lock (_objLock)
      {
        _intTaskSize = intTaskSize;
        _dtLastChange = DateTime.Now;
      }
    }

    void IMonitor.SetMessageTemplate(String strMessage)
    {
      lock (_objLock)
      {
        _strMessageTemplate = strMessage;
        _dtLastChange = DateTime.Now;
      }
    }

    /// <summary>
    /// The position is stored as given, with no check against TaskSize.
    /// </summary>
    void IMonitor.UpdateProgress(int intTaskPosition)
    {
      lock (_objLock)
      {
        _intTaskPosition = intTaskPosition;
        _dtLastChange = DateTime.Now;
      }
    }


    void IMonitor.UpdateError(Exception expError)
    {
      lock (_objLock)
      {
        // Only the first error switches the status to Error, clears the running flag and stamps
        // the time. Any later call changes nothing.
        if (_expError == null)
        {
          _stStatus.State = BackgroundState.Status.Error;
          _bRunning = false;
          _expError = expError;
          _dtLastChange = DateTime.Now;
        }
      }
    }

    #endregion
  }
}
