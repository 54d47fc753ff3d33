/*
 * Splits text into words at whitespace and drops the whitespace, so "a  b" yields "a" and "b" with
 * no empty strings between them.
 */
using System;

namespace WelmeLio.Core.Text.TextParser
{
  public class TextParserSpace : TextParserBreak
  {
    //-----------------------------------------------------------------------------

    public TextParserSpace()
    {
    }

    //-----------------------------------------------------------------------------

    protected override bool IsBreak(char charTest)
    {
      return char.IsWhiteSpace(charTest);
    }

    //-----------------------------------------------------------------------------

    protected override bool ReturnBreak(char charTest)
    {
      return false;
    }

    //-----------------------------------------------------------------------------
  }
}
