/*
 * Splits text into pieces at characters a subclass marks as breaks, optionally yielding the break
 * character itself as a one-character string, and yields null at each line break. Consecutive
 * breaks produce no empty pieces, because text is flushed only when something has accumulated.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TextParser
{
  public abstract class TextParserBreak : TextParser
  {
    //-----------------------------------------------------------------------------
    // A break returns characters up to and including a breaking character. If we
    // are ignoring breaking characters, then we'll encounter multiple breaks in a
    // row.

    //-----------------------------------------------------------------------------

    protected abstract bool IsBreak(char charTest);

    protected abstract bool ReturnBreak(char charTest);

    //-----------------------------------------------------------------------------

    protected TextParserBreak()
    {
    }

    //-----------------------------------------------------------------------------

    public override IEnumerable<string> ProcessText(TextReader textReader)
    {
      StringBuilder sbText = new StringBuilder();

      int intParaCount = 0;

      char cProcess = (char)textReader.Read();
      while (cProcess != char.MaxValue)
      {
        bool bValid;

        // CR and NL are tested before IsBreak, so they always end lines even when a subclass's
        // break test would also match them.
        if (cProcess == '\0')
        {
        }
        else if (ProcessCRNL(cProcess, out bValid))
        {
          // Only output the newline if on a new paragraph.
          if (bValid)
          {
            if (sbText.Length > 0)
            {
              yield return sbText.ToString();
              sbText.Length = 0;
            }
            yield return null;
            intParaCount = 0;
          }
        }
        else if (IsBreak(cProcess))
        {
          if (sbText.Length > 0)
          {
            ResetCRNL();
            yield return sbText.ToString();
            sbText.Length = 0;
            ++intParaCount;
          }
          if (ReturnBreak(cProcess))
          {
            yield return new string(cProcess, 1);
          }
        }
        else
        {
          sbText.Append(cProcess);
        }
        cProcess = (char)textReader.Read();
      }

      if (sbText.Length > 0)
      {
        yield return sbText.ToString();
        sbText.Length = 0;
        ++intParaCount;
      }
      // intParaCount counts text pieces since the last line break, so a final null is added only
      // when the input ends after text without a line end.
      if (intParaCount > 0)
      {
        yield return null;
      }
    }

    //-----------------------------------------------------------------------------
  }
}
