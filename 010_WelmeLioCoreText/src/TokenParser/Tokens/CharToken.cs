/*
 * Matches one fixed char as a one-char token.
 */
using System.Text;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  public class CharToken<TID> : TokenBase<TID>
  {
    private readonly char _cMatch;

    public CharToken(TID tID, char cMatch) : base(tID)
    {
      _cMatch = cMatch;
    }

    public override int Length
    {
      get
      {
        return 1;
      }
    }

    public override bool ProcessChar(char cProcess)
    {
      return _cMatch == cProcess;
    }

    /// <summary>
    /// Drops the matched char from the buffer and writes the stored char to the token; the two are
    /// the same, because ProcessChar only matches on equality.
    /// </summary>
    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      buffer.BufferTrim(1);
      token.Append(_cMatch);
    }

    public override void Reset()
    {

    }
  }
}
