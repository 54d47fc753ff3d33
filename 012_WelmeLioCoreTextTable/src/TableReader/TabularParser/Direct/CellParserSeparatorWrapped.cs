/*
 * Splits text into cells like the simple separator parser, but also reads wrapped cells between
 * FieldOpen and FieldClose, where separators and row breaks are kept as text. Inside a wrapped
 * cell, two close characters in a row stand for one literal close character. Each cell is yielded
 * as a string, and a null follows every completed row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Shared;
using System.IO;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
	{
  public class CellParserSeparatorWrapped : CellParserSeparator
    {
    public CellParserSeparatorWrapped(DelimeterSet tokenSet) : base(tokenSet) { }

    public CellParserSeparatorWrapped(DelimeterSet tokenSet, int maxCellSize) : base(tokenSet, maxCellSize) { }

    public override IEnumerable<string> ProcessCells(TextReader textReader)
      {
      StringBuilder sbCell = new StringBuilder();
      bool bInCell = false;
      bool bClosePending = false;
			int intCellCount = 0;

      // End of input makes Read return -1; as a Char cast back to Int16 that is still -1, so the
      // loop stops.
      for (Char c = (Char)textReader.Read(); (Int16)c != -1; c = (Char)textReader.Read())
        {
        if (c != '\0')
          {
          if(sbCell.Length > MaxCellSize)
            {
            throw new MaxCellSizeException(string.Format("{0} encountered a cell over {1} characters", this.GetType().Name, MaxCellSize));
            }
          if (bInCell)
            {
            // Every character inside a wrapped cell, the closing one included, goes through
            // ProcessCellCRNL.
            ProcessCellCRNL(c);
            if (c == Tokens.FieldClose)
              {
              // This close may be the first half of a doubled close, so the choice is put off
              // until the next character.
              bClosePending = true;
              bInCell = false;
              }
            else
              {
              sbCell.Append(c);
              }
            }
          else
            { 
            if (bClosePending)
              {
              bClosePending = false;
              // Doubled close: if FieldOpen and FieldClose are both '"', the input "a""b" gives
              // a"b, since the second close is appended and the cell opens again.
              if (c == Tokens.FieldClose)
                {
                ResetRowCRNL();
                sbCell.Append(c);
                bInCell = true;
                continue;
                }
              }
            if (c == Tokens.FieldSeparate)
              {
              ResetRowCRNL();
              yield return sbCell.ToString();
              sbCell.Length = 0;
							intCellCount++;
              }
            else if (c == Tokens.FieldOpen)
              {
              ResetRowCRNL();
              // Opening a wrapped cell drops any text gathered since the last separator.
              sbCell.Length = 0;
              bInCell = true;
              }
            else if (ProcessRowCRNL(c, out bool bRowsAdded))
              {
              if (bRowsAdded)
                {
                yield return sbCell.ToString();
                sbCell.Length = 0;
                yield return null;
								intCellCount = 0;
                }
              }
            else
              {
              sbCell.Append(c);
              }
            }
          }
        }
      // bClosePending lets an empty wrapped cell at the very end, such as "" alone, still yield an
      // empty string and then a row end.
      if (sbCell.Length > 0 || intCellCount > 0 || bClosePending)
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
