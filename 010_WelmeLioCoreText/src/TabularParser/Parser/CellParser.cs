/*
 * Shared line-end state for the cell parsers. Subclasses read characters in ProcessCells and call
 * ProcessRowCRNL for line ends between cells, and ProcessCellCRNL for line ends kept inside a
 * cell. They call ResetRowCRNL when they consume some other character without passing it to
 * ProcessRowCRNL, and ProcessEndOfFile after the last character. The counters and TrailingLine are
 * complete only once the caller has enumerated ProcessCells to the end.
 */
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public abstract class CellParser
  {
    private char _cLastCRNL;
    private bool _bAlt;
    private int _intRowNLCount;
    private int _intRowCRCount;
    private int _intCellNLCount;
    private int _intCellCRCount;
    private bool _bTrailingLine;

    public abstract IEnumerable<string> ProcessCells(TextReader textReader);

    protected CellParser()
    {
    }

    public int RowCRCount
    {
      get { return _intRowCRCount; }
    }

    public int RowNLCount
    {
      get { return _intRowNLCount; }
    }

    public int CellCRCount
    {
      get { return _intCellCRCount; }
    }

    public int CellNLCount
    {
      get { return _intCellNLCount; }
    }

    public bool TrailingLine
    {
      get { return _bTrailingLine; }
    }

    //-----------------------------------------------------------------------------
    // Track CRNL pairs inside cells.

    protected void ProcessCellCRNL(char cProcess)
    {
      if (cProcess == '\n')
      {
        ++_intCellNLCount;
      }
      else if (cProcess == '\r')
      {
        ++_intCellCRCount;
      }
    }

    //-----------------------------------------------------------------------------
    // Track CRNL pairs as having totally different stream semantics.

    protected bool ProcessRowCRNL(char cProcess, out bool bValid)
    {
      bValid = false;

      if ((cProcess == '\r') || (cProcess == '\n'))
      {
        if (cProcess == '\r')
        {
          ++_intRowCRCount;
        }
        else
        {
          ++_intRowNLCount;
        }

        // A CR or NL after a non-line character is always a row break. A following one counts only
        // if it repeats the last one or comes after a finished CR/NL pair. Traced on \r\n\r\n: CR
        // is valid, NL sets _bAlt, CR is valid through _bAlt, and NL sets _bAlt, so there are two
        // rows; \n\n also gives two.
        if (_cLastCRNL == '\0')
        {
          bValid = true;
          _bAlt = false;
        }
        else if ((_cLastCRNL == cProcess) || _bAlt)
        {
          bValid = true;
          _bAlt = false;
        }
        else
        {
          _bAlt = true;
        }

        _cLastCRNL = cProcess;
        return true;
      }

      _cLastCRNL = '\0';
      return false;
    }

    //-----------------------------------------------------------------------------

    protected void ResetRowCRNL()
    {
      _cLastCRNL = '\0';
    }

    //-----------------------------------------------------------------------------

    protected void ProcessEndOfFile()
    {
      // Might be CRNL.
      _bTrailingLine = (_cLastCRNL != '\0');
    }
  }
}
