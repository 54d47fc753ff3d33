/*
 * Serves as the base for tasks that keep their own state, message, last-change time and first
 * error, and announce changes through an optional callback. Subclasses supply Execute and Abandon
 * and call the protected Update methods. Each update changes fields under the lock. Only when
 * something changed and a callback exists is the callback invoked, after the lock is released.
 */
using System;

namespace WelmeLio.Core.Threading.Specialised
{
  public abstract class TaskMonitorNotify : ITask
  {
    /// <summary>
    /// Unlike BackgroundState.Status, Complete is the last member here.
    /// </summary>
    public enum State
    {
      Queued,
      Executing,
      Abandoned,
      Error,
      Complete
    }

    private readonly Object m_objLock = new Object();
    private readonly TaskStatusCallback m_delStatusCallback;
    private DateTime m_dtLastChange = DateTime.Now;
    private String m_strMessage = String.Empty;
    /// <summary>
    /// Starts as Queued, the first enum value.
    /// </summary>
    private State m_stStatus;
    private Exception m_expError;

    protected TaskMonitorNotify(TaskStatusCallback delStatusCallback)
    {
      m_delStatusCallback = delStatusCallback;
    }

    public State Status
    {
      get
      {
        lock (m_objLock)
        {
          return m_stStatus;
        }
      }
    }

    public DateTime LastChange
    {
      get
      {
        lock (m_objLock)
        {
          return m_dtLastChange;
        }
      }
    }

    public String Message
    {
      get
      {
        lock (m_objLock)
        {
          return m_strMessage;
        }
      }
    }

    public Exception Error
    {
      get
      {
        lock (m_objLock)
        {
          return m_expError;
        }
      }
    }

    /// <summary>
    /// Lets subclasses synchronise on the same lock that guards the properties.
    /// </summary>
    protected Object SyncObject
    {
      get
      {
        return m_objLock;
      }
    }

    #region ITask Members

    public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

    public abstract void Abandon();

    #endregion

    protected void UpdateError(Exception expError)
    {
      bool bNotify = false;

      lock (m_objLock)
      {
        // Only the first error is recorded, and later calls neither change state nor notify.
        if (m_expError == null)
        {
          m_stStatus = State.Error;

          m_expError = expError;
          m_dtLastChange = DateTime.Now;

          bNotify = m_delStatusCallback != null;
        }
      }

      if (bNotify)
        m_delStatusCallback(this);
    }

    protected void UpdateStatus(State stNew)
    {
      Boolean bNotify = false;

      lock (m_objLock)
      {
        // Setting the same state again leaves LastChange alone and sends no notification.
        if (m_stStatus != stNew)
        {
          m_stStatus = stNew;
          m_dtLastChange = DateTime.Now;

          bNotify = m_delStatusCallback != null;
        }
      }

      if (bNotify)
        m_delStatusCallback(this);
    }

    protected void UpdateStatus(State stNew, String strMessage)
    {
      Boolean bNotify = false;

      lock (m_objLock)
      {
        if (m_stStatus != stNew)
        {
          m_stStatus = stNew;
          m_dtLastChange = DateTime.Now;
          bNotify = m_delStatusCallback != null;
        }

        // Either a state change or a message change triggers one notification. For example, the
        // same state with a new message still notifies once.
        if (String.Compare(m_strMessage, strMessage) != 0)
        {
          m_strMessage = strMessage;
          m_dtLastChange = DateTime.Now;
          bNotify = m_delStatusCallback != null;
        }
      }

      if (bNotify)
        m_delStatusCallback(this);
    }

    public virtual Boolean IsExecuting()
    {
      lock (m_objLock)
      {
        // Only Executing counts; Queued returns false.
        return m_stStatus == State.Executing;
      }
    }
  }
}
