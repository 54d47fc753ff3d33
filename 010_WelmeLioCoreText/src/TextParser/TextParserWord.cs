/*
 * Splits at every character that is not a letter or digit, and yields that character as its own
 * piece unless it is a space separator. "Hi, you" gives "Hi", ",", "you", null, while a tab, being
 * a control character, is yielded.
 */
using System.Globalization;

namespace WelmeLio.Core.Text.TextParser
{
  public class TextParserWord : TextParserBreak
  {
    //-----------------------------------------------------------------------------

    public TextParserWord()
    {
    }

    //-----------------------------------------------------------------------------

    protected override bool IsBreak(char charTest)
    {
      return !char.IsLetterOrDigit(charTest);
    }

    //-----------------------------------------------------------------------------

    protected override bool ReturnBreak(char charTest)
    {
      return (char.GetUnicodeCategory(charTest) != UnicodeCategory.SpaceSeparator);
    }

    //-----------------------------------------------------------------------------
  }
}
