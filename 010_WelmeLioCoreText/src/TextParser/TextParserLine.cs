/*
 * Yields one string per line, without line-end characters or null markers, treating a CR/NL pair
 * as one line end. Blank lines come out as empty strings only when IncludeEmpty is set, so
 * "a\r\n\r\nb" gives "a", "b" by default and "a", "", "b" with it.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TextParser
{
  public class TextParserLine : TextParser
  {
    //-----------------------------------------------------------------------------

    bool _includeEmpty;

    //-----------------------------------------------------------------------------

    public TextParserLine()
    {
    }

    //-----------------------------------------------------------------------------

    public bool IncludeEmpty
    {
      get { return _includeEmpty; }
      set { _includeEmpty = value; }
    }

    //-----------------------------------------------------------------------------

    public override IEnumerable<string> ProcessText(TextReader textReader)
    {
      StringBuilder sbText = new StringBuilder();

      char cProcess = (char)textReader.Read();
      while (cProcess != char.MaxValue)
      {
        bool bValid;

        if (cProcess == '\0')
        {
        }
        else if (ProcessCRNL(cProcess, out bValid))
        {
          // Only output the newline if on a new paragraph.
          if (bValid)
          {
            if ((sbText.Length > 0) || _includeEmpty)
            {
              yield return sbText.ToString();
              sbText.Length = 0;
            }
          }
        }
        else
        {
          sbText.Append(cProcess);
        }
        cProcess = (char)textReader.Read();
      }

      // The last line is yielded if it has text, even without a line end; an empty last line is
      // dropped whatever IncludeEmpty says.
      if (sbText.Length > 0)
      {
        yield return sbText.ToString();
        sbText.Length = 0;
      }
    }

    //-----------------------------------------------------------------------------
  }
}
