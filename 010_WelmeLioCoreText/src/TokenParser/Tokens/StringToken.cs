using System.Text;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  /// <summary>
  /// Matches a fixed string across successive characters. _intPos counts the leading pattern
  /// characters matched so far.
  /// </summary>
  public class StringToken<TID> : TokenBase<TID>
  {
    private readonly char[] _acMatch;
    private int _intPos = 0;

    public StringToken(TID tID, string strMatch) : base(tID)
    {
      _acMatch = strMatch.ToCharArray();
    }

    public override int Length
    {
      get
      {
        return _acMatch.Length;
      }
    }

    public override bool ProcessChar(char cProcess)
    {
      // An empty pattern never matches.
      if (_acMatch.Length == 0)
      {
        return false;
      }

      if (_acMatch[_intPos] == cProcess)
      {
        _intPos++;
        return _intPos == _acMatch.Length;
      }
      else
      {
        _intPos = Fallback(_acMatch, _intPos, cProcess);
        return false;
      }
    }

    // Longest pattern prefix that ends the matched characters followed by cProcess.
    internal static int Fallback(char[] acMatch, int intPos, char cProcess)
    {
      for (int k = intPos; k > 0; k--)
      {
        if (acMatch[k-1] != cProcess)
        {
          continue;
        }
        bool blnOk = true;
        for (int i = 0; i < k-1; i++)
        {
          if (acMatch[i] != acMatch[intPos-k+1+i])
          {
            blnOk = false;
            break;
          }
        }
        if (blnOk)
        {
          return k;
        }
      }
      return 0;
    }

    // Note that when processing an input string, we may have discarded 
    // an unfinished partial match in favour of a shorter match that was 
    // also part of the unfinished match. At this point the buffer will 
    // only hold part of the matched string. Not a problem as we can 
    // assume that as we have reached the last character of a string match, 
    // the matched characters must all be in the tBuffer so we can just 
    // trim as if we had matched a character. All of the matched characters 
    // will be in the buffer.
    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      // Moves the last Length characters into the token; TransferEnd clamps a negative start to 0.
      // For buffer "see www" and pattern "www": text "see ", token "www".
      buffer.TransferEnd(buffer.Length - _acMatch.Length, token);
      // Clears progress so the next character starts a new match.
      _intPos = 0;
    }

    public override void Reset()
    {
      _intPos = 0;
    }
  }
}
