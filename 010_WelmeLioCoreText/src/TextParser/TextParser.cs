/*
 * Base for text splitters. Subclasses call ProcessCRNL for each character they read; it counts CR
 * and NL and reports whether a line end is a new break or the second half of a CR/NL pair.
 * ProcessString runs ProcessText over a string and yields nothing for null or whitespace-only
 * input. The CR and NL counters live on the instance and are never reset, so they accumulate
 * across calls.
 */
using System.IO;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TextParser
{
  public abstract class TextParser
  {
    //-----------------------------------------------------------------------------

    private char _cLastCRNL;
    private bool _bAlt;
    private int _intNLCount;
    private int _intCRCount;

    //-----------------------------------------------------------------------------

    public abstract IEnumerable<string> ProcessText(TextReader textReader);

    //-----------------------------------------------------------------------------

    protected TextParser()
    {
    }

    //-----------------------------------------------------------------------------

    public int CRCount
    {
      get { return _intCRCount; }
    }

    //-----------------------------------------------------------------------------

    public int NLCount
    {
      get { return _intNLCount; }
    }

    //-----------------------------------------------------------------------------

    public IEnumerable<string> ProcessString(string strSource)
    {
      if (string.IsNullOrWhiteSpace(strSource))
      {
        yield break;
      }

      // The StringReader is disposed when the enumeration finishes or the caller disposes the
      // enumerator early.
      using (TextReader trText = new StringReader(strSource))
      {
        foreach (var strField in ProcessText(trText))
        {
          yield return strField;
        }
      }
    }

    //-----------------------------------------------------------------------------
    // Track CRNL pairs as having totally different stream semantics.

    protected bool ProcessCRNL(char cProcess, out bool bValid)
    {
      bValid = false;

      if ((cProcess == '\r') || (cProcess == '\n'))
      {
        if (cProcess == '\r')
        {
          ++_intCRCount;
        }
        else
        {
          ++_intNLCount;
        }

        // A lone line end or a repeated one counts as a break, but the partner in a CR/NL or NL/CR
        // pair does not, so \r\n\r\n gives two breaks and \n\n also gives two.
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

    protected void ResetCRNL()
    {
      _cLastCRNL = '\0';
    }
  }
}
