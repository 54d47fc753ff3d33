using System;
using System.Text;
using System.Globalization;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  /// <summary>
  /// Same matching as StringToken, but compares lower-cased characters.
  /// </summary>
  public class StringTokenIgnoreCase<TID> : TokenBase<TID>
  {
    private readonly char[] _acMatch;
    private int _intPos = 0;
    private readonly TextInfo _textInfo;

    public StringTokenIgnoreCase(TID tID, string strMatch) : base(tID)
    {
      // Pattern and input are lowered with the current culture. The input TextInfo is captured
      // here, so later culture changes do not affect this token.
      _acMatch = strMatch.ToLower().ToCharArray();
      _textInfo = CultureInfo.CurrentCulture.TextInfo;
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
      if (_acMatch.Length == 0)
      {
        return false;
      }

      cProcess = _textInfo.ToLower(cProcess);

      if (_acMatch[_intPos] == cProcess)
      {
        _intPos++;
        return _intPos == _acMatch.Length;
      }
      else
      {
        _intPos = StringToken<TID>.Fallback(_acMatch, _intPos, cProcess);
        return false;
      }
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
      // The token receives the buffer's own characters, so the input's case is kept: "WWW" yields
      // token "WWW".
      buffer.TransferEnd(buffer.Length - _acMatch.Length, token);
      _intPos = 0;
    }

    public override void Reset()
    {
      // Clears a partial match, which otherwise carries over while the token is disabled or not
      // reached.
      _intPos = 0;
    }
  }
}
