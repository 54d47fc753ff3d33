/*
 * Turns text into timestamped, tab-indented log lines and hands finished lines to a subclass in
 * batches. Each public write splits its input on line breaks and builds lines in a working buffer.
 * Completed lines are queued, then passed to OnAddLines and cleared at the end of each call. A
 * line not ended by a break stays open, so the next Write continues it. All public writes lock the
 * instance and throw once it is disposed.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace WelmeLio.Core.Text.TextFile
{
  public abstract class LogWriter : IDisposable
  {
    #region Member Variables

    private bool m_bDisposed;
    /// <summary>
    /// The line being built. It can stay partial between calls.
    /// </summary>
    private StringBuilder m_sbCurrentLine;
    /// <summary>
    /// Completed lines waiting for OnAddLines.
    /// </summary>
    private StringCollection m_scBuffer;

    #endregion // Member Variables

    #region Construction

    public LogWriter()
    {
      m_sbCurrentLine = new StringBuilder();
      m_scBuffer = new StringCollection();
    }

    #endregion // Construction

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool bDisposing)
    {
      if (!m_bDisposed)
      {
        if (bDisposing)
        {
          if (m_sbCurrentLine != null)
          {
            m_sbCurrentLine.Length = 0;
          }
          m_sbCurrentLine = null;
        }
      }
      m_bDisposed = true;
    }

    protected bool Disposed
    {
      get { return m_bDisposed; }
    }

    ~LogWriter()
    {
      lock (this)
      {
        Dispose(false);
      }
    }

    #endregion // IDisposable Members

    public void Close()
    {
      lock (this)
      {
        Dispose();
      }
    }

    private string m_strDateStampFormat = "HH:mm:ss.fff";

    public string DateStampFormat
    {
      get
      {
        lock (this)
        {
          return m_strDateStampFormat;
        }
      }

      set
      {
        lock (this)
        {
          m_strDateStampFormat = value;
        }
      }
    }

    /// <summary>
    /// Matches CRLF, a lone CR or a lone LF. ExplicitCapture stops the unnamed groups from
    /// capturing, so Split returns only the text between breaks.
    /// </summary>
    private Regex m_reLineBreak = new Regex("\r\n|(\r(?!\n))|((?<!\r)\n)|(^)\n|\r($)", RegexOptions.Compiled | RegexOptions.ExplicitCapture);

    public void Write(string strOutput)
    {
      Write(strOutput, 0);
    }

    public void Write(string strOutput, int nIndentLevel)
    {
      lock (this)
      {
        if (m_bDisposed)
        {
          throw new ObjectDisposedException(GetType().FullName);
        }

        string[] astr = m_reLineBreak.Split(strOutput);
        for (int i = 0; i < astr.Length; i++)
        {
          // Only the first piece can get a timestamp; later pieces get only tabs. The last piece
          // is left open. For example, Write("a\nb", 1) queues the stamp, two tabs and "a", and
          // keeps two tabs and "b" open.
          LineOpen(i == 0, nIndentLevel);
          LineWrite(astr[i]);
          if (i < astr.Length - 1)
          {
            LineClose();
          }
        }

        OutputBuffer();
      }
    }

    public void WriteLine()
    {
      lock (this)
      {
        if (m_bDisposed)
        {
          throw new ObjectDisposedException(GetType().FullName);
        }

        LineClose();

        OutputBuffer();
      }
    }

    public void WriteLine(string strOutput)
    {
      WriteLine(strOutput, 0);
    }

    public void WriteLine(string strOutput, int nIndentLevel)
    {
      lock (this)
      {
        if (m_bDisposed)
        {
          throw new ObjectDisposedException(GetType().FullName);
        }

        string[] astr = m_reLineBreak.Split(strOutput);
        for (int i = 0; i < astr.Length; i++)
        {
          string str = astr[i];
          // A trailing break leaves an empty last piece. Skipping it avoids queuing a line that
          // holds only tabs.
          if (str.Length == 0 && i == astr.Length - 1)
          {
            break;
          }

          LineOpen(i == 0, nIndentLevel);
          LineWrite(str);
          LineClose();
        }

        // When the loop closed nothing, as for WriteLine(""), this still ends a partial line left
        // by an earlier Write.
        LineClose();

        OutputBuffer();
      }
    }

    public virtual void Flush()
    {
      OutputBuffer();
    }

    private void LineOpen(bool bStamp, int nIndentLevel)
    {
      // A line continued from an earlier call is not stamped or indented again.
      if (m_sbCurrentLine.Length == 0)
      {
        if (bStamp)
        {
          m_sbCurrentLine.Append(DateTime.Now.ToString(m_strDateStampFormat));
          m_sbCurrentLine.Append('\t', nIndentLevel + 1);
        }
        else
        {
          m_sbCurrentLine.Append('\t', nIndentLevel + 1);
        }
      }
    }

    private void LineWrite(string strText)
    {
      m_sbCurrentLine.Append(strText);
    }

    private void LineClose()
    {
      // Empty lines are never queued, so WriteLine() with nothing pending outputs nothing.
      if (m_sbCurrentLine.Length > 0)
      {
        m_scBuffer.Add(m_sbCurrentLine.ToString());
        m_sbCurrentLine.Length = 0;
      }
    }

    private void OutputBuffer()
    {
      if (m_scBuffer.Count > 0)
      {
        // The same collection is passed every time and is cleared right after the call.
        OnAddLines(m_scBuffer);
        m_scBuffer.Clear();
      }
    }

    protected abstract void OnAddLines(StringCollection scNewLines);
  }
}
