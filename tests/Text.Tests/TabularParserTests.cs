/*
 * Tests reading delimited text into rows with the simple, wrapped, resistant wrapped and
 * token-based cell parsers. ReadAll wraps the text in a TextDataReader with no header row and
 * collects each record's values until Read returns false. It hands the reader back so a test can
 * check HadTrailingLine. Every test uses the same CSV delimiter set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Text.TabularParser;
using WelmeLio.Core.Text.TabularParser.Details;
using WelmeLio.Core.Text.TabularParser.Direct;
using WelmeLio.Core.Text.TabularParser.Interface;
using Xunit;

namespace Text.Tests
{
	public class TabularParserTests
	{
		private static List<List<string>> ReadAll(string text, ICellParser parser, out TextDataReader reader)
		{
			var rows = new List<List<string>>();
			// With false, there is no header row, so the first line is data, as the header test
			// below shows.
			reader = new TextDataReader(new StringReader(text), parser, false);
			while (reader.Read())
				rows.Add(new List<string>(reader.GetValues()));
			return rows;
		}

		[Fact]
		public void WrappedCellsKeepEscapedQuotesSeparatorsAndEmbeddedNewLines()
		{
			// Doubled quotes inside a wrapped cell give one quote. A wrapped comma stays in its
			// cell, and a wrapped CRLF stays in the value instead of ending the record.
			string csv = "\"say \"\"hi\"\"\",\"a,b\"\r\n\"line1\r\nline2\",x\r\n";
			var rows = ReadAll(csv, new CellParserSeparatorWrapped(DelimeterSet.CreateCSV()), out var reader);

			Assert.Equal(2, rows.Count);
			Assert.Equal(new[] { "say \"hi\"", "a,b" }, rows[0]);
			Assert.Equal(new[] { "line1\r\nline2", "x" }, rows[1]);
			// The text ends with a line break, so HadTrailingLine is true.
			Assert.True(reader.HadTrailingLine);
		}

		[Fact]
		public void LineBreaksOfEveryKindCloseOneRecordAndBlankLinesGiveAnEmptyRow()
		{
			// "\n", "\r" and "\r\n" each end a record, and "\r\r" and "\r\n\r\n" each leave a
			// blank line that reads as an empty row. The text ends without a break, so
			// HadTrailingLine is false.
			var rows = ReadAll("a,b\nc,d\r\re,f\r\n\r\ng,h", new CellParserSeparatorSimple(DelimeterSet.CreateCSV()), out var reader);

			Assert.Equal(new[] { "a|b", "c|d", "", "e|f", "", "g|h" }, rows.Select(r => string.Join("|", r)));
			Assert.False(reader.HadTrailingLine);
		}

		public static IEnumerable<object[]> Parsers()
		{
			yield return new object[] { new CellParserSeparatorSimple(DelimeterSet.CreateCSV()) };
			yield return new object[] { new CellParserSeparatorWrapped(DelimeterSet.CreateCSV()) };
			yield return new object[] { new WelmeLio.Core.Text.TabularParser.Direct.Resistant.CellParserSeparatorWrappedRes(DelimeterSet.CreateCSV()) };
		}

		[Theory]
		[MemberData(nameof(Parsers))]
		public void EmptyLastCellIsKeptWithOrWithoutAFinalLineBreak(ICellParser parser)
		{
			// Each line ends with two commas, which give two empty cells. The first line has a
			// CRLF after it and the last has none, and both must give three cells.
			var rows = ReadAll("a,,\r\nb,,", parser, out _);

			Assert.Equal(new[] { "a", "", "" }, rows[0]);
			Assert.Equal(new[] { "b", "", "" }, rows[1]);
		}

		[Fact]
		public void WithoutHeaderTheFirstRowIsDataAndNamesTheColumnCount()
		{
			var reader = new TextDataReader(new StringReader("1,2,3\n4,5,6\n"), new CellParserSeparatorSimple(DelimeterSet.CreateCSV()), false);

			// Headers is filled from the first row before any Read, with three columns, and the
			// first Read still returns that row with LineNumber 0.
			Assert.Equal(3, reader.Headers.Count);
			Assert.True(reader.Read());
			Assert.Equal("1", reader[0]);
			Assert.Equal(0, reader.LineNumber);
			Assert.True(reader.Read());
			Assert.Equal("6", reader[2]);
			Assert.False(reader.Read());
		}

		[Fact]
		public void FullProcessorEndsARecordAtEachUnwrappedLineBreak()
		{
			var parser = new WelmeLio.Core.Text.TabularParser.Token.DelimitedFullProcessor(WelmeLio.Core.Text.TabularParser.Details.TokenSet.CreateCSV());
			// The quotes around "d" are removed, and each unquoted line break ends a record.
			var rows = ReadAll("a,b\nc,\"d\"\ne,f", parser, out _);

			Assert.Equal(new[] { "a|b", "c|d", "e|f" }, rows.Select(r => string.Join("|", r)));
		}
	}
}
