/*
 * Matches a single whitespace char, or, with invertResult, any other char.
 */
using System;
using System.Text;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  public class WhiteSpaceToken<TID> : TokenBase<TID>
  {
    private readonly bool _invertResult = false;

    public WhiteSpaceToken(TID tID) : this(tID, false) { }

    public WhiteSpaceToken(TID tID, bool invertResult) : base(tID)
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

    /// <summary>
    /// CR and LF count as whitespace, so in a collection this token also matches line breaks unless
    /// a newline token is added before it, as LinkProcessor does.
    /// </summary>
    public override bool ProcessChar(char cProcess)
    {
      if (_invertResult)
      {
        return !char.IsWhiteSpace(cProcess);
      }
      else
      {
        return char.IsWhiteSpace(cProcess);
      }
    }

    /// <summary>
    /// Moves the trailing run of the same class, which includes at least the matched char, into the
    /// token.
    /// </summary>
    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      if (_invertResult)
      {
        buffer.BufferTrim((c) => { return !char.IsWhiteSpace(c); }, token);
      }
      else
      {
        buffer.BufferTrim(char.IsWhiteSpace, token);
      }
    }

    public override void Reset()
    {

    }
  }
}
