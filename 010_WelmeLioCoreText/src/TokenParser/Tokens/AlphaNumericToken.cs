/*
 * Matches a single letter or digit, or, with invertResult, any other char.
 */
using System.Text;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  public class AlphaNumericToken<TID> : TokenBase<TID>
  {
    private readonly bool _invertResult = false;

    public AlphaNumericToken(TID tID) : this(tID, false) { }

    public AlphaNumericToken(TID tID, bool invertResult) : base(tID)
    {
      _invertResult = invertResult;
    }

    public override int Length
    {
      get
      {
        return 1;
      }
    }

    public bool Invert
    {
      get
      {
        return _invertResult;
      }
    }

    public override bool ProcessChar(char cProcess)
    {
      if (_invertResult)
      {
        return !char.IsLetterOrDigit(cProcess);
      }
      else
      {
        return char.IsLetterOrDigit(cProcess);
      }
    }

    /// <summary>
    /// Moves the trailing run of the same class, which includes at least the matched char, from the
    /// buffer to the token; in the plain form, buffer "..x" gives token "x" and leaves "..".
    /// </summary>
    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      if (_invertResult)
      {
        buffer.BufferTrim((c) => { return !char.IsLetterOrDigit(c); }, token);
      }
      else
      {
        buffer.BufferTrim(char.IsLetterOrDigit, token);
      }
    }

    /// <summary>
    /// The token holds no state between chars, so there is nothing to reset.
    /// </summary>
    public override void Reset()
    {

    }
  }
}
