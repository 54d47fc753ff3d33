using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.TabularParser.Direct
{
	/// <summary>
	/// Parser for reading a line by line data set.
	/// </summary>
	/// <remarks>
	/// Tabs, plus "Spaced" lines separations.
	/// Width separation (Fixed Width Columns) are managed seperately.
	/// </remarks>
	public class CellParserLine : CellParser
	{
		/// <summary>
		/// Each whole line becomes one cell, with no field splitting.
		/// </summary>
		public CellParserLine() : base()
		{
		}
		#region ICellParser

		public override IEnumerable<string> ProcessCells(TextReader textReader)
		{
			StringBuilder sbCell = new StringBuilder();
			char c;

			for (c = (char)textReader.Read(); (short)c != -1; c = (char)textReader.Read())
			{
				// Skip Nulls.
				if (c == '\0')
					continue;

				// Process
				if (ProcessRowCRNL(c, out bool recordClose))
				{
					if (recordClose)
					{
						// If not part of end spaces.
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
					sbCell.Append(c);
				}
			}

			// Handle end of buffer.
			if (sbCell.Length > 0)
			{
				yield return sbCell.ToString();
				sbCell.Length = 0;
				yield return null;
			}

			ProcessEndOfFile();
		}

		#endregion
	}
}
