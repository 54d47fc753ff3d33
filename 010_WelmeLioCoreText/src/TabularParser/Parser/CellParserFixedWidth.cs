/*
 * Splits each line into trimmed cells at fixed character positions held in a
 * FixedWidthColumnCollection, yielding null at the end of each row. Everything past the last
 * position forms one final cell. DetectColumns, and the static AutoDetectColumns wrappers around
 * it, guess positions where text starts after whitespace in nearly every scanned line.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public class CellParserFixedWidth : CellParser
  {
    private readonly FixedWidthColumnCollection _columnCollection;

    public CellParserFixedWidth()
    {
      _columnCollection = new FixedWidthColumnCollection();
    }

    public CellParserFixedWidth(IEnumerable<int> enumColumnPositions)
    {
      _columnCollection = new FixedWidthColumnCollection(enumColumnPositions);
    }

    public FixedWidthColumnCollection ColumnPositions
    {
      get { return _columnCollection; }
    }


    public override IEnumerable<string> ProcessCells(TextReader textReader)
    {
      StringBuilder sbCell = new StringBuilder();

      int intTextColumn = 0;
      int intCellCount = 0;

      // Indices past the last position come back as int.MaxValue, so the final cell is never cut
      // and runs to the row end. With positions 5 and 10, "abcdefghijkl" gives "abcde", "fghij"
      // and "kl".
      int intColPos = _columnCollection.GetInRange(intCellCount, int.MaxValue);

      // Read returns -1 at end of input, which the cast turns into char.MaxValue, the value that
      // ends the loop.
      char cProcess = (char)textReader.Read();
      while (cProcess != char.MaxValue)
      {
        bool bValid;

        if (cProcess == '\0')
        {
        }
        else if (ProcessRowCRNL(cProcess, out bValid))
        {
          if (bValid)
          {
            if (sbCell.Length > 0)
            {
              sbCell.Trim();
              yield return sbCell.ToString();
              sbCell.Length = 0;
            }

            yield return null;

            intCellCount = 0;
            intColPos = _columnCollection.GetInRange(intCellCount, int.MaxValue);

            intTextColumn = 0;
          }
        }
        else
        {
          sbCell.Append(cProcess);

          ++intTextColumn;

          // intTextColumn is not reset per cell, so each comparison is against the absolute
          // position within the line.
          if (intTextColumn >= intColPos)
          {
            sbCell.Trim();
            yield return sbCell.ToString();
            sbCell.Length = 0;

            ++intCellCount;
            intColPos = _columnCollection.GetInRange(intCellCount, int.MaxValue);
          }
        }
        cProcess = (char) textReader.Read();
      }

      if (sbCell.Length > 0)
      {
        sbCell.Trim();
        yield return sbCell.ToString();
        sbCell.Length = 0;

        ++intCellCount;
      }
      // Cells already emitted on an unterminated last line still need their closing null. After a
      // line break intCellCount is 0, so no extra null is added.
      if (intCellCount > 0)
      {
        yield return null;
      }

      ProcessEndOfFile();
    }

    public List<int> DetectColumns(TextReader textReader, int intLines)
    {
      var lstColumns = new List<int>();

      char cProcess;
      bool bValid;
      int intCell = 0;

      Dictionary<int, int> dictStrip = new Dictionary<int, int>();
      Dictionary<int, int> dictSpace = new Dictionary<int, int>();
      bool bFirstSpace = false;
      int intPos = 0;

      cProcess = (char)textReader.Read();
      while (cProcess != char.MaxValue)
      {
        if (cProcess == '\0')
        {
        }
        else if (ProcessRowCRNL(cProcess, out bValid))
        {
          if (bValid)
          {
            intPos = 0;
            ++intCell;
            if (intCell >= intLines)
            {
              break;
            }
          }
        }
        else
        {
          int intCount;

          // Stragically we add all space characters in a given cell. If we later find an alpha
          // to the left, then we know we have a separator.

          if (char.IsWhiteSpace(cProcess))
          {
            if (!bFirstSpace)
            {
              // First space of a set of spaces. Add to the vertical strip.

              dictSpace.TryGetValue(intPos, out intCount);
              dictSpace[intPos] = intCount + 1;
            }
            bFirstSpace = true;
          }
          else
          {
            // We have a character. If the previous character is a space, we have a potential column.
          
            if (bFirstSpace)
            {
              dictStrip.TryGetValue(intPos, out intCount);
              dictStrip[intPos] = intCount + 1;
            }
            bFirstSpace = false;
          }
          ++intPos;
        }
        cProcess = (char)textReader.Read();
      }

      // Match against padding.

      foreach (var pairStrip in dictStrip)
      {
        // A position becomes a column only when more than 95% of the finished rows start a word
        // there. With 20 rows, 20 hits gives 1.0 and is kept, while 19 gives exactly 0.95 and is
        // dropped. If no line break was read, intCell is 0 and the float division gives infinity,
        // so every recorded position is kept.
        if ((float) pairStrip.Value/intCell > 0.95)
        {
          lstColumns.Add(pairStrip.Key);
        }
      }

      lstColumns.Sort();

      return lstColumns;
    }

    /// <summary>
    /// A new parser is used each time, so the CR/NL state starts empty. The file is read with the
    /// system default encoding unless a byte order mark says otherwise, and it is closed when
    /// detection returns.
    /// </summary>
    public static List<int> AutoDetectColumns(string strFileName, int intLines)
    {
      CellParserFixedWidth cpfwColumns = new CellParserFixedWidth();
      using (TextReader trText = new StreamReader(strFileName, Encoding.Default, true, 65536))
      {
        return cpfwColumns.DetectColumns(trText, intLines);
      }
    }

    public static List<int> AutoDetectColumns(TextReader textReader, int intLines)
    {
      CellParserFixedWidth cpfwColumns = new CellParserFixedWidth();
      return cpfwColumns.DetectColumns(textReader, intLines);
    }
  }
}
