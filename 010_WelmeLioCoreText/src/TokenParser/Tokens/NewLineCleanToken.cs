/*
 * Token that matches every single CR or NL and marks, through Valid, whether that character starts
 * a new line or is the second half of a CR/NL or NL/CR pair. It uses the same pairing rule as the
 * parsers' line-end tracking. Its memory of the last line end survives Reset, so pairing still
 * works across matches.
 */
using System.Text;
using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  public class NewLineCleanToken<TID> : TokenBase<TID>
  {
    //-----------------------------------------------------------------------------

    private char _cLastCRNL;
    private bool _bAlt;
    private bool _bValid;

    //-----------------------------------------------------------------------------

    public NewLineCleanToken(TID tID)
      : base(tID)
    {
    }

    //-----------------------------------------------------------------------------

    public override int Length
    {
      get { return 1; }
    }

    //-----------------------------------------------------------------------------

    public bool Valid
    {
      get { return _bValid; }
    }

    //-----------------------------------------------------------------------------

    public override bool ProcessChar(char cProcess)
    {
      // Valid is cleared for every character, so it only describes the character just processed.
      _bValid = false;

      if ((cProcess == '\r') || (cProcess == '\n'))
      {
        if (_cLastCRNL == '\0')
        {
          _bValid = true;
          _bAlt = false;
        }
        else if ((_cLastCRNL == cProcess) || _bAlt)
        {
          _bValid = true;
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

    public override void Reset()
    {
      // Don't remember last CRNL.
    }

    //-----------------------------------------------------------------------------

    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      // Moves the one matched CR or NL into the token.
      buffer.TransferEnd(buffer.Length - Length, token);
    }

    //-----------------------------------------------------------------------------

    public static bool IsCRNL(string strCheck)
    {
      // True for a single CR or NL or either two-character pair; "\n\n" and "\r\r" return false.
      return ((strCheck == "\r")
        || (strCheck == "\n")
        || (strCheck == "\r\n")
        || (strCheck == "\n\r"));
    }

    //-----------------------------------------------------------------------------
}
}
