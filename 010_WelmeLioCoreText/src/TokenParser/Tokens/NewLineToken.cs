/*
 * Matches each CR or LF on its own, so a CR-LF gives two matches with no pairing.
 */
using System.Text;

using WelmeLio.Core.Text.TokenParser.Extensions;

namespace WelmeLio.Core.Text.TokenParser.Tokens
{
  public class NewLineToken<TID> : TokenBase<TID>
  {
    public NewLineToken(TID tID) : base(tID)
    {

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
      if (cProcess == 0x0a || cProcess == 0x0d)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Moves the trailing run of CR and LF chars from the buffer to the token.
    /// </summary>
    public override void PostMatch(StringBuilder buffer, StringBuilder token)
    {
      buffer.BufferTrim((c) => {return c == 0x0a || c == 0x0d; }, token);
    }

    public override void Reset()
    {

    }
  }
}
