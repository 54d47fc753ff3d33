/*
 * Splits rows on the separator while letting fields be wrapped in open/close characters. Inside
 * those marks, separators and line ends are kept as text and only counted through ProcessCellCRNL.
 * A close character followed at once by another close becomes one literal close and the field
 * continues, so "a""b",c yields a"b and c. Text outside the marks is kept as well, so x"y" gives
 * xy.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public class CellParserSeparatorWrapped : CellParserSeparator
  {
    //-----------------------------------------------------------------------------

    public CellParserSeparatorWrapped(TokenSet tokenSet)
      : base(tokenSet)
    {
    }

    //-----------------------------------------------------------------------------

    public override IEnumerable<string> ProcessCells(TextReader textReader)
    {
      StringBuilder sbCell = new StringBuilder();

      bool bInCell = false;
      // Set after a close character until the next character shows whether it was a doubled close
      // or the real end of the field.
      bool bClosePending = false;

      int intCellCount = 0;

      char cProcess = (char)textReader.Read();
      while (cProcess != char.MaxValue)
      {
        if (cProcess == '\0')
        {
        }
        else if (bInCell)
        {
          ProcessCellCRNL(cProcess);

          if (cProcess == Tokens.FieldClose)
          {
            bClosePending = true;
            bInCell = false;
          }
          else
          {
            sbCell.Append(cProcess);
          }
        }
        else
        {
          bool bValid;

          if (bClosePending)
          {
            bClosePending = false;
            if (cProcess == Tokens.FieldClose)
            {
              ResetRowCRNL();
              sbCell.Append(cProcess);
              bInCell = true;
              // The continue skips the read at the bottom of the loop, so the next character is
              // read here.
              cProcess = (char)textReader.Read();
              continue;
            }
          }

          if (cProcess == Tokens.FieldSeparate)
          {
            ResetRowCRNL();
            yield return sbCell.ToString();
            sbCell.Length = 0;
            ++intCellCount;
          }
          else if (cProcess == Tokens.FieldOpen)
          {
            ResetRowCRNL();
            bInCell = true;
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
