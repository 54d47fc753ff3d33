/*
 * Splits separated text without quoting into a stream of cells and yields null after each record.
 * CR/LF pairing is left to the base class's ProcessRowCRNL, so "\r\n" ends a record once.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.TabularParser.Direct
{
	public class CellParserSeparatorSimple : CellParserSeparator
	{
		public CellParserSeparatorSimple(Details.DelimeterSet tokenSet) : base(tokenSet)
		{
		}

		#region ICellParser

		public override IEnumerable<string> ProcessCells(TextReader textReader)
		{
			StringBuilder sbCell = new StringBuilder();
			int cellCount = 0;
			char c;

			// Read returns -1 at the end, which becomes char 0xFFFF and casts back to short as -1.
			for (c = (char)textReader.Read(); (short)c != -1; c = (char)textReader.Read())
			{
				// Skip Nulls.
				if (c == '\0')
					continue;

				// Process
				if (c == Tokens.FieldSeparate)
				{
					// Restarts the CR/LF series so a line break right after a separator begins a
					// new pair.
					ResetRowCRNL();
					yield return sbCell.ToString();
					sbCell.Length = 0;
					cellCount++;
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

			// Handle end of buffer.
			if (sbCell.Length > 0 || cellCount > 0)
			{
				// Flushes an unterminated last record, so "a,b" yields "a","b",null; input that
				// ends in a line break yields nothing more here.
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
