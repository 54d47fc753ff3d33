using System.Threading;

namespace WelmeLio.Core.ThreadingOld
{
/// <summary>
/// States of a ThreadBackGround worker.
/// </summary>
public enum Status
{
    Starting,
    Started,
    OnHold,
    Stopping,
    Stopped
}

/// <summary>
/// Holds the state a worker thread is required to take and the state it reports, and lets callers
/// wait for the two to agree.
/// </summary>
public class ThreadControl
{
    private readonly object		m_objLock = new object();
    private Status				m_stRequired = Status.Stopped;
    private Status				m_stThread = Status.Stopped;

    /// <summary>
    /// The state the thread is asked to take.
    /// </summary>
    public Status RequiredState
    {
        get { lock (m_objLock) return m_stRequired; }
        set
        {
            lock (m_objLock)
            {
                m_stRequired = value;
                Monitor.PulseAll(m_objLock);
            }
        }
    }

    /// <summary>
    /// The state the thread reports.
    /// </summary>
    public Status ThreadState
    {
        get { lock (m_objLock) return m_stThread; }
        set
        {
            lock (m_objLock)
            {
                m_stThread = value;
                Monitor.PulseAll(m_objLock);
            }
        }
    }

    /// <summary>
    /// True while the thread is required to run or hold, false once a stop is required.
    /// </summary>
    public bool IsRunning()
    {
        lock (m_objLock)
            return (m_stRequired == Status.Started || m_stRequired == Status.OnHold);
    }

    public bool TestRequiredState(Status stTest)
    {
        lock (m_objLock)
            return (m_stRequired == stTest);
    }

    /// <summary>
    /// Waits until the reported state matches the required one; false if the timeout passes first.
    /// </summary>
    public bool WaitForSyncState(int nTimeOut)
    {
        lock (m_objLock)
        {
            while (m_stThread != m_stRequired)
            {
                if (!Monitor.Wait(m_objLock, nTimeOut))
                    return (m_stThread == m_stRequired);
            }
            return true;
        }
    }

    public void WaitForNotRequiredState(Status stTest)
    {
        lock (m_objLock)
        {
            while (m_stRequired == stTest)
                Monitor.Wait(m_objLock);
        }
    }

    /// <summary>
    /// Waits until the required state differs from the one given; false if the timeout passes first.
    /// </summary>
    public bool WaitForNotRequiredState(Status stTest, int nTimeOut)
    {
        lock (m_objLock)
        {
            while (m_stRequired == stTest)
            {
                if (!Monitor.Wait(m_objLock, nTimeOut))
                    return (m_stRequired != stTest);
            }
            return true;
        }
    }
}
}
