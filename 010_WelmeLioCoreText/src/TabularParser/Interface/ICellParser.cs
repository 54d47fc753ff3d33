/*
 * Contracts for parsers that turn a text reader into a cell stream; the line variant also reports
 * CR and NL counts, kept apart for row breaks and for cell content.
 */
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.TabularParser.Interface
{
	public interface ICellParser
	{
		IEnumerable<string> ProcessCells(TextReader textReader);
	}

	public interface ICellParserLine : ICellParser
	{
		int RowCRCount { get; }
		int RowNLCount { get; }
		int CellCRCount { get; }
		int CellNLCount { get; }
		bool TrailingLine { get; }
	}
}
