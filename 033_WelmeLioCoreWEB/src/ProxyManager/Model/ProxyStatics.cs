/*
 * Counts uses and errors of a proxy since a start time, and reports how long ago that start was.
 */
using System;

namespace WelmeLio.Core.WEB.ProxyManager.Model
{
  public class ProxyStatics
  {
    private int _errorCount;

    private int _usageCount;
    private DateTime _usageStartTime;

    public ProxyStatics()
    {
      _usageCount = 0;
      _errorCount = 0;
      _usageStartTime = DateTime.Now;
    }

    public int UsageCount
    {
      get { return _usageCount; }
    }

    public int ErrorCount
    {
      get { return _errorCount; }
    }

    /// <summary>
    /// Seconds since construction or the last Reset or UsageStarted. It uses local time, so clock
    /// changes shift the result.
    /// </summary>
    public double UsageAgeSeconds
    {
      get { return (DateTime.Now - _usageStartTime).TotalSeconds; }
    }

    public void Reset()
    {
      _usageCount = 0;
      _errorCount = 0;
      _usageStartTime = DateTime.Now;
    }

    /// <summary>
    /// Has the same effect as Reset: both counters go to zero and the clock restarts.
    /// </summary>
    public void UsageStarted()
    {
      _usageCount = 0;
      _errorCount = 0;
      _usageStartTime = DateTime.Now;
    }

    /// <summary>
    /// The counters are plain increments with no locking.
    /// </summary>
    public void RecordSuccess()
    {
      _usageCount++;
    }

    public void RecordError()
    {
      _errorCount++;
    }
  }
}
