/*
 * Splits text into cells at the field separator and yields each cell as a string, with a null
 * after each completed row. Row-break detection and end-of-input work come from the base-class
 * helpers. Cells are never wrapped, so a separator or row-break character always ends a cell
 * instead of becoming part of it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Shared;
using System.IO;


namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
	{
  public class CellParserSeparatorSimple : CellParserSeparator
    {
    public CellParserSeparatorSimple(DelimeterSet tokenSet) : base(tokenSet) { }

    public CellParserSeparatorSimple(DelimeterSet tokenSet, int maxCellSize) : base(tokenSet, maxCellSize) { }

    public override IEnumerable<string> ProcessCells(TextReader textReader)
      {
      StringBuilder sbCell = new StringBuilder();
			int intCellCount = 0;
			// Read returns -1 at end of input; cast to Char and then to Int16 it compares as -1,
			// which ends the loop.
			Char c = (Char)textReader.Read();

      while ((Int16)c != -1)
        {
        if (c != '\0')
          {
          // The check runs before the next non-null character is handled, so it throws only when
          // the buffer already holds more than MaxCellSize characters and more text arrives.
          if (sbCell.Length > MaxCellSize)
            {
            throw new MaxCellSizeException(string.Format("{0} encountered a cell over {1} characters", this.GetType().Name, MaxCellSize));
            }
          if (c == Tokens.FieldSeparate)
            {
            ResetRowCRNL();
            yield return sbCell.ToString();
            sbCell.Length = 0;
						intCellCount++;
            }
          else if (ProcessRowCRNL(c, out bool bRowsAdded))
            {
            if (bRowsAdded)
              {
              yield return sbCell.ToString();
              sbCell.Length = 0;
              yield return null;
							// intCellCount counts cells yielded in the current row; resetting it
							// here keeps input that ends just after a row break from yielding an
							// extra empty row.
							intCellCount = 0;
              }
            }
          else
            {
            sbCell.Append(c);
            }
          }
        c = (Char)textReader.Read();
        }
      // Flushes a last row that has no closing row break: "a,b" yields "a", "b", null, and "a,"
      // yields "a", "", null.
      if (sbCell.Length > 0 || intCellCount > 0)
        {
        yield return sbCell.ToString();
        sbCell.Length = 0;
				intCellCount++;
        }
			if(intCellCount > 0)
				{
				yield return null;
				}
			ProcessEndOfFile();
      }
    }
  }
