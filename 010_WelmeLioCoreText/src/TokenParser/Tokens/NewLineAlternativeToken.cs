/*
 * Matches every CR and LF and tracks whether the current one completes a CR-LF or LF-CR pair, so
 * that callers can treat the pair as a single line break.
 */
using System.Text;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  public class NewLineAlternativeToken<TID> : TokenBase<TID>
  {
    private char _cLastCRNL = (char)0;
    private bool _bAlt = false;

    public NewLineAlternativeToken(TID tID) : base(tID)
    {
      
    }

    public override int Length
    {
      get
      {
        return 1;
      }
    }

    public bool Alternative
    {
      get
      {
        return _bAlt;
      }
    }

    public override bool ProcessChar(char cProcess)
    {
      if (cProcess == 0x0a || cProcess == 0x0d)
      {
        if (((char)0) != _cLastCRNL)
        {
          // Coming after another char, the sequence CR, LF, CR, LF sets Alternative to false,
          // true, false, true, while LF, LF gives false twice.
          if (_cLastCRNL == cProcess || _bAlt)
          {
            _bAlt = false;
          }
          else
          {
            _bAlt = true;
          }
        }

        _cLastCRNL = cProcess;
        return true;
      }
      else
      {
        // Any other char ends the pair tracking, so the next CR or LF starts afresh.
        _cLastCRNL = (char)0;
        _bAlt = false;
        return false;
      }
    }

    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      buffer.BufferTrim((c) => { return c == 0x0a || c == 0x0d; }, token);
    }

    public override void Reset()
    {

    }
  }
}
