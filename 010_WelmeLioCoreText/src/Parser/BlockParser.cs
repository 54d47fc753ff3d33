using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Parser
{
  /// <summary>
  /// Used to parse a section of data, searching for matches to a
  /// set of breaks.
  /// </summary>
  public class BlockParser : IDisposable
  {
    #region Member Variables

    private bool _bDisposed;
    /// <summary>
    /// The enabled list is rebuilt on every pass, so changes made to Breaks inside OnBreakMatch
    /// apply from the next block on.
    /// </summary>
    private BreakCollection _bcBreaks;
    private List<Breaks.Break> _lstBreaksEnabled;
    private StringBuilder _sbBuffer;
    private bool _bBuffering;
    private int _nMaxSize;
    private int _nCharsProcessed;

    #endregion // Member Variables

    #region Construction

    public BlockParser()
    {
      _bcBreaks = new BreakCollection();
      _lstBreaksEnabled = new List<Breaks.Break>();
      _sbBuffer = new StringBuilder();
      _bBuffering = true;
      // -1 means no size limit. Any other value caps the buffer, and reaching the cap raises
      // OnBreakMatch with a null break.
      _nMaxSize = -1;
      _nCharsProcessed = 0;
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
      if (!_bDisposed)
      {
        // The finalizer passes false, which leaves the managed fields untouched.
        if (bDisposing)
        {
          _bcBreaks.Clear();
          _bcBreaks = null;

          _lstBreaksEnabled.Clear();
          _lstBreaksEnabled = null;

          _sbBuffer = null;
        }
      }
      _bDisposed = true;
    }

    protected bool Disposed
    {
      get	{ return _bDisposed; }
    }

    ~BlockParser()
    {
      Dispose(false);
    }

    #endregion // IDisposable Members

    #region Properties

    /// <summary>
    /// Gets the collection of Break objects.
    /// </summary>
    public BreakCollection Breaks
    {
      get
      {
        if (_bDisposed)
        {
          throw new ObjectDisposedException(GetType().FullName);
        }
        return _bcBreaks;
      }
    }

    public StringBuilder Buffer
    {
      get
      {
        if (_bDisposed)
        {
          throw new ObjectDisposedException(GetType().FullName);
        }
        return _sbBuffer;
      }
    }

    public bool Buffering
    {
      get { return _bBuffering; }
      set { _bBuffering = value; }
    }

    public int MaxSize
    {
      get { return _nMaxSize; }
      set { _nMaxSize = value; }
    }

    public int CharsProcessed
    {
      get { return _nCharsProcessed; }
      set { _nCharsProcessed = value; }
    }

    #endregion // Properties

    #region Functions

    /// <summary>
    /// Parses the data in the specified buffer, until all the data has
    /// been parsed or a match is found. (If later the ParseData() function
    /// is called again, parsing will resume after the item which was last
    /// found.)
    /// </summary>
    /// <param name="acBuffer">The buffer to parse.</param>
    /// <param name="nStartPos">The byte index to start parsing [inclusive].</param>
    /// <param name="nCharCount">The amount of data to parse.</param>
    /// <param name="objState">A User supplied object used to hold transactional state.</param>
    /// <returns>The byte index where parsing stopped. If this value equals
    /// nStartPos + nLength, parsing completed without finding
    /// a match.</returns>
    public int ParseData(char[] acBuffer, int nStartPos, int nCharCount, object objState)
    {
      if (_bDisposed)
      {
        throw new ObjectDisposedException(GetType().FullName);
      }

      int nPos = nStartPos; // #ofBytesProcessedInBuffer
      int nEnd = nStartPos + nCharCount;

      int nCanBeProcessed;
      int nBreakEnabledCount;
      Breaks.Break break_last = null;
      bool bContinue = true;
      while (bContinue && nPos < nEnd)
      {
        // Limits this pass to the room left under MaxSize. For example, MaxSize 10 with 7
        // characters buffered and 20 remaining allows 3.
        nCanBeProcessed = _CheckSize(nEnd - nPos);

        _bcBreaks.CompileEnabled(_lstBreaksEnabled);
        nBreakEnabledCount = _lstBreaksEnabled.Count;
        if (nBreakEnabledCount > 0)
        {
          int nPos2 = nPos + nCanBeProcessed;
          for (int i = nPos; i < nPos2; i++)
          {
            for (int j = 0; j < nBreakEnabledCount; j++)
            {
              Breaks.Break b = _lstBreaksEnabled[j];
              // Every enabled break is fed each character up to the match, including the character
              // that completes it.
              if (b.ProcessChar(acBuffer[i]))
              {
                // When several breaks match the same character, the first one in enabled-list
                // order is reported.
                if (break_last == null)
                {
                  break_last = b;
                }
                // Ends the scan after the matching character, which leaves the rest of the data
                // for the next pass.
                nPos2 = i + 1;
              }
            }
          }
          nCanBeProcessed = nPos2 - nPos;
        }

        // Counts every scanned character, break characters included, whether or not Buffering is
        // on.
        _nCharsProcessed += nCanBeProcessed;

        // write the data to the buffer,
        _WriteBlock(acBuffer, nPos, nCanBeProcessed);

        // Check if a match is present.
        if (break_last != null)
        {
          // The break's characters were just appended, so dropping its Size characters leaves only
          // the text before the break.
          _UnWriteBreak(break_last);
          // A false result stops parsing, and the returned position marks where to resume.
          bContinue = OnBreakMatch(break_last, objState);
          break_last = null;
        }
        else if (_ReachedSize())
        {
          // The size limit was reached without a match. The buffer stays full, and each later pass
          // gets no room, until ResetBuffer is called. Parsing stops if the buffer is still full.
          bContinue = OnBreakMatch(null, objState) && !_ReachedSize();
        }

        // Increment our byte index.
        nPos += nCanBeProcessed;
      }
      // Equals nStartPos + nCharCount unless OnBreakMatch returned false or left the buffer full.
      return nPos;
    }

    public void ResetBuffer()
    {
      if (_bDisposed)
      {
        throw new ObjectDisposedException(GetType().FullName);
      }

      _sbBuffer.Length = 0;
    }

    #endregion // Functions

    #region Events

    /// <summary>
    /// Return true to keep parsing the current data, or false to make ParseData return at this
    /// point.
    /// </summary>
    protected virtual bool OnBreakMatch(Breaks.Break brkMatch, object objState)
    {
      return true;
    }

    #endregion // Events

    #region Helpers

    private void _WriteBlock(char[] acBuffer, int nOffset, int nCount)
    {
      if (_bBuffering)
      {
        _sbBuffer.Append(acBuffer, nOffset, nCount);
      }
    }

    private void _UnWriteBreak(Breaks.Break brkBack)
    {
      if (_bBuffering)
      {
        _sbBuffer.Length -= brkBack.Size;
      }
    }

    private int _CheckSize(int nBytesRequired)
    {
      if (_nMaxSize == -1)
      {
        return nBytesRequired;
      }
      return Math.Min(_nMaxSize - _sbBuffer.Length, nBytesRequired);
    }

    private bool _ReachedSize()
    {
      // A null buffer means the parser has been disposed.
      if (_nMaxSize == -1 || _sbBuffer == null)
      {
        return false;
      }
      if (_sbBuffer.Length >= _nMaxSize)
      {
        return true;
      }
      return false;
    }

    #endregion // Helpers
  }
}
