/*
 * Keeps log lines in memory as an ordered list of strings readable by index, and raises Changed
 * after lines are added or the list is cleared so listeners can update. Added lines always go to
 * the end of the list.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace WelmeLio.Core.Text.TextFile
{
  public class LogMemory : LogWriter, ITextSource
  {
    #region Member Variables
    private ArrayList alLines;
    #endregion

    #region Constructors
    public LogMemory()
    {
      alLines = new ArrayList();
    }
    #endregion
    #region Properties
    public event TextSourceEvent Changed;
    public int Count
    {
      get
      {
       return alLines.Count;
      }
    }
    #endregion
    #region Methods
    public string this[int nIndex]
    {
      get
      {
        return (string)alLines[nIndex];
      }
    }
    protected override void Dispose(bool bDisposing)
    {
      if(!Disposed)
      {
        if(bDisposing)
        {
          // After disposal the list is null; Clear checks Disposed and throws
          // ObjectDisposedException instead of touching it.
          alLines.Clear();
          alLines = null;
        }
      }

      base.Dispose(bDisposing);
    }
    public void Clear()
    {
      if(Disposed)
      {
        throw new ObjectDisposedException(this.GetType().FullName);
      }

      alLines.Clear();
      // Count is zero here, so a reset reports the range 0 to 0.
      OnChanged(TextSourceChange.Action.Reset, 0, alLines.Count);
    }
    protected override void OnAddLines(StringCollection scNewLines)
    {
      // The new lines run from this index up to, but not including, Count, as LastLine is
      // exclusive.
      int nFirstLine = alLines.Count;

      foreach(string strLine in scNewLines)
      {
        alLines.Add(strLine);
      }

      // Raised even for an empty batch, with first equal to last.
      OnChanged(TextSourceChange.Action.Added, nFirstLine, alLines.Count);
    }
    protected virtual void OnChanged(TextSourceChange.Action actChange, int nFirstLine, int nLastLine)
    {
      // No event is raised when nobody has subscribed.
      if(Changed != null)
      {
        Changed(this, new TextSourceChange(actChange, nFirstLine, nLastLine));
      }
    }

    #endregion
  }
}
