/*
 * Treats each line as a single untrimmed cell: a line's text is yielded followed by null, and a
 * blank line yields only null. For "a\r\n\r\nb" the output is "a", null, null, "b", null, with the
 * last null coming from the end-of-input flush.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public class CellParserLine : CellParser
  {
    //-----------------------------------------------------------------------------

    public CellParserLine()
    {
    }

    //-----------------------------------------------------------------------------

    public override IEnumerable<string> ProcessCells(TextReader textReader)
    {
      StringBuilder sbCell = new StringBuilder();

      char cProcess = (char)textReader.Read();
      while (cProcess != char.MaxValue)
      {
        bool bValid;

        if (cProcess == '\0')
        {
        }
        else if (ProcessRowCRNL(cProcess, out bValid))
        {
          // Only output the newline if on a new paragraph.
          if (bValid)
          {
            if (sbCell.Length > 0)
            {
              yield return sbCell.ToString();
              sbCell.Length = 0;
            }
            yield return null;
          }
        }
        else
        {
          sbCell.Append(cProcess);
        }
        cProcess = (char) textReader.Read();
      }

      if (sbCell.Length > 0)
      {
        yield return sbCell.ToString();
        sbCell.Length = 0;
        yield return null;
      }

      // Reached only when the caller enumerates to the end, and sets TrailingLine if the input
      // ended on a CR or NL.
      ProcessEndOfFile();
    }

    //-----------------------------------------------------------------------------
  }
}
