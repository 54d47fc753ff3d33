/*
 * Splits rows on the separator character with no quoting, yielding every cell, empty ones
 * included, and null after each row. For "a,,b\n" it yields "a", "", "b", null, and a blank line
 * yields "" then null.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public class CellParserSeparatorSimple : CellParserSeparator
  {
    public CellParserSeparatorSimple(TokenSet tokenSet)
      : base(tokenSet)
    {
    }

    public override IEnumerable<string> ProcessCells(TextReader textReader)
    {
      StringBuilder sbCell = new StringBuilder();

      int intCellCount = 0;

      char cProcess = (char)textReader.Read();
      while(cProcess != char.MaxValue)
      {
        bool bValid;

        if (cProcess == '\0')
        {
        }
        else if (cProcess == Tokens.FieldSeparate)
        {
          // The separator bypasses ProcessRowCRNL, so the line-end memory is cleared here. As a
          // result, a CR and an NL split by a separator count as two row breaks.
          ResetRowCRNL();
          yield return sbCell.ToString();
          sbCell.Length = 0;
          ++intCellCount;
        }
        else if (ProcessRowCRNL(cProcess, out bValid))
        {
          if (bValid)
          {
            yield return sbCell.ToString();
            sbCell.Length = 0;

            yield return null;
            intCellCount = 0;
          }
        }
        else
        {
          sbCell.Append(cProcess);
        }
        cProcess = (char)textReader.Read();
      }

      if (sbCell.Length > 0)
      {
        yield return sbCell.ToString();
        sbCell.Length = 0;
        ++intCellCount;
      }
      if (intCellCount > 0)
      {
        yield return null;
      }

      ProcessEndOfFile();
    }
  }
}
