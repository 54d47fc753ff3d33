/*
 * Splits separated text whose cells may be wrapped in open and close characters into a stream of
 * cells, yielding null after each record. Inside a wrapped cell, separators and line breaks are
 * kept as text and counted as cell CR/NL. A doubled close character stands for one literal close
 * character.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.TabularParser.Direct
{
	public class CellParserSeparatorWrapped : CellParserSeparator
	{
		public CellParserSeparatorWrapped(Details.DelimeterSet tokenSet) : base(tokenSet)
		{
		}

		#region ICellParser

		public override IEnumerable<string> ProcessCells(TextReader textReader)
		{
			StringBuilder sbCell = new StringBuilder();
			bool inCell = false;
			bool closePending = false;
			int cellCount = 0;
			char c;

			for (c = (char)textReader.Read(); (short)c != -1; c = (char)textReader.Read())
			{
				// Skip Nulls.
				if (c == '\0')
					continue;

				// Process
				if (inCell)
				{
					ProcessCellCRNL(c);

					if (c == Tokens.FieldClose)
					{
						closePending = true;
						inCell = false;
					}
					else
						sbCell.Append(c);
				}
				else
				{
					// The character after a close decides what happens: another close re-enters
					// the cell with one literal, so "a""b" gives a"b, and anything else is handled
					// as unwrapped text.
					if (closePending)
					{
						closePending = false;
						if (c == Tokens.FieldClose)
						{
							ResetRowCRNL();
							sbCell.Append(c);
							inCell = true;
							continue;
						}
					}

					if (c == Tokens.FieldSeparate)
					{
						ResetRowCRNL();
						yield return sbCell.ToString();
						sbCell.Length = 0;
						cellCount++;
					}
					else if (c == Tokens.FieldOpen)
					{
						ResetRowCRNL();
						// Text before an opening character is dropped, so x"ab" yields ab.
						sbCell.Length = 0;
						inCell = true;
					}
					else if (ProcessRowCRNL(c, out bool recordClose))
					{
						if (recordClose)
						{
							yield return sbCell.ToString();
							sbCell.Length = 0;
							yield return null;
							cellCount = 0;
						}
					}
					else
					{
						sbCell.Append(c);
					}
				}
			}

			// Handle end of buffer.
			if (sbCell.Length > 0 || cellCount > 0)
			{
				yield return sbCell.ToString();
				sbCell.Length = 0;
				cellCount++;
			}

			if (cellCount > 0)
				yield return null;

			ProcessEndOfFile();
		}

		#endregion
	}
}
