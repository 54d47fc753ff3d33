/*
 * Rule-level tests for the text-table library. LineParser, with delimited or fixed-width cell
 * parsers, splits text into lines and cells, and TextDataReader turns those into a table with or
 * without a header line. The tests also cover stored delimiter and quote-mode settings,
 * TextDataWriter quoting, and the JSON, HTML and Markdown readers. The rest checks date text
 * conversion, stable sorting and undo of captured row, cell and column edits. Lines and
 * ReadDelimited flatten parsed output into one string, so each case is a single string comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Implementation.TableRecord.Extensions;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.TableReader.HTMLTableReader;
using WelmeLio.Core.TextTable.TableReader.JSONTableReader;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Direct;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TabularFormat;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using Xunit;
using MarkdownDataReader = WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.MarkdownDataReader;

public class TextTableRuleTests
{
    /// <summary>
    /// Cells are joined with "~" and lines with "|". For example, lines [a,b] and [c] give "a~b|c",
    /// and an empty line gives nothing between two bars.
    /// </summary>
    private static string Lines(IEnumerable<List<string>> lines)
    {
        return string.Join("|", lines.Select(l => string.Join("~", l)));
    }

    /// <summary>
    /// Builds the cell parser from the token set and parses the whole text from a StringReader.
    /// </summary>
    private static string ReadDelimited(DelimeterSet tokens, string text)
    {
        return Lines(new LineParser(CellParserFactory.FromTokenSet(tokens)).ParseLines(new StringReader(text)));
    }

    /// <summary>
    /// In order: a doubled quote inside a quoted cell gives one quote, and a quoted newline stays
    /// inside the cell. A blank line gives an empty line ("||"), and a space after a closing quote
    /// is dropped. A trailing separator gives an empty last cell ("a~").
    /// </summary>
    [Theory]
    [InlineData("a,\"b\"\"c\",d", "a~b\"c~d")]
    [InlineData("\"x\ny\",z\r\nq,r", "x\ny~z|q~r")]
    [InlineData("a,b\r\n\r\nc,d", "a~b||c~d")]
    [InlineData("\"ab\" ,c", "ab~c")]
    [InlineData("a,\nb,c", "a~|b~c")]
    public void CsvCellsAndLines(string text, string expected)
    {
        Assert.Equal(expected, ReadDelimited(DelimeterSet.CreateCSV(), text));
    }

    /// <summary>
    /// The backslash makes the next comma data, and a doubled backslash gives one backslash. Before
    /// any other character, such as "x", the backslash is kept as is.
    /// </summary>
    [Theory]
    [InlineData("a\\,b,c\\\\d", "a,b~c\\d")]
    [InlineData("a\\xb,c\nd", "a\\xb~c|d")]
    public void EscapeCharacterKeepsSeparatorsAsData(string text, string expected)
    {
        var tokens = new DelimeterSet { FieldSeparate = ',', EscapeCharacter = '\\' };
        Assert.Equal(expected, ReadDelimited(tokens, text));
    }

    [Fact]
    public void EscapeInsideQuotedCsvCell()
    {
        var tokens = DelimeterSet.CreateCSV();
        tokens.EscapeCharacter = '\\';
        // With both quotes and an escape set, \" inside a quoted cell gives a literal quote, so
        // the cell is a"b.
        Assert.Equal("a\"b~c", ReadDelimited(tokens, "\"a\\\"b\",c"));
    }

    /// <summary>
    /// The limit of 1024 passed to FromTokenSet applies to plain, quoted, escaped, and
    /// quoted-plus-escaped cells. A 1000-character cell still parses as one line, while 1100
    /// characters throw MaxCellSizeException. ToList sits inside the lambda, so parsing runs there
    /// and Assert.Throws sees any exception raised while enumerating.
    /// </summary>
    [Theory]
    [InlineData(",", "", "", "{0},x")]
    [InlineData(",", "\"", "", "\"{0}\",x")]
    [InlineData(",", "", "\\", "a\\,{0},x")]
    [InlineData(",", "\"", "\\", "\"{0}\",x")]
    public void OverlongCellIsRefused(string separate, string quote, string escape, string text)
    {
        var tokens = new DelimeterSet { FieldSeparateString = separate, FieldOpenString = quote, EscapeCharacterString = escape };
        var parser = new LineParser(CellParserFactory.FromTokenSet(tokens, 1024));
        Assert.Single(parser.ParseLines(new StringReader(string.Format(text, new string('a', 1000)))).ToList());
        Assert.Throws<MaxCellSizeException>(() => parser.ParseLines(new StringReader(string.Format(text, new string('a', 1100)))).ToList());
    }

    /// <summary>
    /// With a header, empty text gives no columns, and a header alone gives columns but no rows. A
    /// trailing newline after "1,2" does not add a second row.
    /// </summary>
    [Theory]
    [InlineData("", 0, 0)]
    [InlineData("A,B", 2, 0)]
    [InlineData("A,B\n1,2\n", 2, 1)]
    public void HeaderLineNamesColumnsAndIsNoRow(string text, int columns, int rows)
    {
        using var reader = new TextDataReader(new StringReader(text), CellParserFactory.FromTokenSet(DelimeterSet.CreateCSV()), true);
        var table = reader.FromReader();
        Assert.Equal(columns, table.Columns.Count);
        Assert.Equal(rows, table.Rows.Count);
    }

    [Theory]
    [InlineData('\t')]
    [InlineData('\r')]
    [InlineData('\n')]
    [InlineData(' ')]
    [InlineData(';')]
    [InlineData('\0')]
    public void StoredDelimiterNamesReadBack(char delimiter)
    {
        // EncodeChar and DecodeChar must round-trip control characters, the space, the semicolon
        // and NUL.
        Assert.Equal(delimiter, DelimeterSet.DecodeChar(DelimeterSet.EncodeChar(delimiter)));
    }

    /// <summary>
    /// FromStored accepts a bool, a mode name or a digit string: "3" reads back as AlwaysNonEmpty.
    /// Unknown text and null fall back to AsNeeded.
    /// </summary>
    [Theory]
    [InlineData(true, CSVQuoteMode.Always)]
    [InlineData(false, CSVQuoteMode.AsNeeded)]
    [InlineData("false", CSVQuoteMode.AsNeeded)]
    [InlineData("never", CSVQuoteMode.Never)]
    [InlineData("3", CSVQuoteMode.AlwaysNonEmpty)]
    [InlineData("junk", CSVQuoteMode.AsNeeded)]
    [InlineData(null, CSVQuoteMode.AsNeeded)]
    public void StoredQuoteModesReadBack(object stored, CSVQuoteMode expected)
    {
        Assert.Equal(expected, CSVQuoteModeHelper.FromStored(stored));
    }

    [Fact]
    public void FixedWidthCutsAtPositionsAndTrims()
    {
        // Positions 4 and 8 cut each line into [0,4), [4,8) and [8,end), and each piece is
        // trimmed. "x       y" has x at 0 and y at 8, so it gives "x", an empty cell, then "y".
        var parser = new LineParser(new[] { 4, 8 });
        Assert.Equal("ab~cd~ef gh|x~~y", Lines(parser.ParseLines(new StringReader("ab  cd  ef gh\nx       y"))));
    }

    [Fact]
    public void FixedWidthColumnsAreDetected()
    {
        var text = "Ann   Paris 1\nBob   Oslo  2\nCid   Rome  3\n";
        // "Ann   " and "Paris " are six characters each, so the detected cut positions are 6 and
        // 12.
        Assert.Equal(new[] { 6, 12 }, CellParserFixedWidth.AutoDetectColumns(new StringReader(text), 10));
    }

    [Fact]
    public void WithoutHeaderTheFirstLineIsARow()
    {
        // Without a header, both lines are rows. Columns still come from the line width, and
        // table[row, column] reads a cell.
        using var reader = new TextDataReader(new StringReader("a,b\nc,d"), CellParserFactory.FromTokenSet(DelimeterSet.CreateCSV()), false);
        var table = reader.FromReader();
        Assert.Equal(2, table.Columns.Count);
        Assert.Equal(2, table.Rows.Count);
        Assert.Equal("a", table[0, table.Columns[0]]);
        Assert.Equal("d", table[1, table.Columns[1]]);
    }

    /// <summary>
    /// The row holds "a", a null cell and "b,c". AsNeeded quotes only the cell with the comma, and
    /// Always quotes the empty cell too. Never writes "b,c" bare, and AlwaysNonEmpty leaves the
    /// empty cell unquoted. No line break follows the last row.
    /// </summary>
    [Theory]
    [InlineData(CSVQuoteMode.AsNeeded, "a,,\"b,c\"")]
    [InlineData(CSVQuoteMode.Always, "\"a\",\"\",\"b,c\"")]
    [InlineData(CSVQuoteMode.Never, "a,,b,c")]
    [InlineData(CSVQuoteMode.AlwaysNonEmpty, "\"a\",,\"b,c\"")]
    public void QuoteModesOnWrite(CSVQuoteMode mode, string expected)
    {
        var output = new StringWriter();
        var writer = new TextDataWriter(output, DelimeterSet.CreateCSV(), LineBreak.Format.NL, LineBreak.Format.NL) { AlwaysSurround = mode, IncludeHeaders = false };
        writer.OutputOpen();
        writer.RowOpen(0);
        writer.CellOutput(0, 0, "a");
        writer.CellOutput(0, 1, null);
        writer.CellOutput(0, 2, "b,c");
        writer.OutputClose();
        Assert.Equal(expected, output.ToString());
    }

    [Fact]
    public void WriterWithoutHeadersAndWithExtraLine()
    {
        var output = new StringWriter();
        // IncludeHeaders is false, so the "H" column name is not written. AppendExtraLine adds the
        // final newline. A tab inside a cell of tab-separated output comes out unquoted.
        var writer = new TextDataWriter(output, DelimeterSet.CreateTAB(), LineBreak.Format.NL, LineBreak.Format.NL) { IncludeHeaders = false, AppendExtraLine = true };
        writer.OutputOpen();
        writer.ColumnOutput(0, "H");
        for (var row = 0; row < 2; row++)
        {
            writer.RowOpen(row);
            writer.CellOutput(row, 0, "v" + row);
            writer.CellOutput(row, 1, "a\tb");
        }
        writer.OutputClose();
        Assert.Equal("v0\ta\tb\nv1\ta\tb\n", output.ToString());
    }

    /// <summary>
    /// The CRLF inside the cell is written as the NL format and the cell is quoted. An embedded
    /// quote is doubled inside surrounding quotes.
    /// </summary>
    [Theory]
    [InlineData("a\r\nb", "\"a\nb\"")]
    [InlineData("a\"b", "\"a\"\"b\"")]
    public void CellFormatterEscapesAndSurrounds(string cell, string expected)
    {
        var output = new StringWriter();
        var writer = new TextDataWriter(output, DelimeterSet.CreateCSV(), LineBreak.Format.NL, LineBreak.Format.NL) { IncludeHeaders = false };
        writer.OutputOpen();
        writer.RowOpen(0);
        writer.CellOutput(0, 0, cell);
        writer.OutputClose();
        Assert.Equal(expected, output.ToString());
    }

    [Fact]
    public void CollectedLinesKeepTheirOwnCells()
    {
        var parser = new LineParser(CellParserFactory.FromTokenSet(DelimeterSet.CreateCSV()));
        // The lines are collected with ToList before flattening, so "a~b|c~d" holds only if each
        // yielded line has its own cell list.
        var lines = parser.ParseLines(new StringReader("a,b\nc,d\n")).ToList();
        Assert.Equal("a~b|c~d", Lines(lines));
    }

    [Fact]
    public void JsonArrayOfArraysGivesARowPerValue()
    {
        // The nested arrays [[1,2],[3]] under "n" are flattened into one row per value, giving
        // three rows in the first column.
        using var reader = new JSONDataReader(new StringReader("[{\"n\":[[1,2],[3]]}]"), "", null);
        Assert.True(reader.Read());
        var record = reader.Record;
        Assert.Equal(new[] { "1", "2", "3" }, Enumerable.Range(0, record.Rows.Count).Select(i => record.Rows[i][record.Columns[0]]).ToArray());
    }

    /// <summary>
    /// In the first case the tags are never closed, and only "1~2" comes back after the A/B row. In
    /// the second, rowspan="2" on the last column repeats "x" into the next row.
    /// </summary>
    [Theory]
    [InlineData("<table><tr><td>A</td><td>B</td></tr><tr><td>1</td><td>2", new[] { "1~2" })]
    [InlineData("<table><tr><th>A</th><th>B</th></tr><tr><td>1</td><td rowspan=\"2\">x</td></tr><tr><td>2</td></tr></table>", new[] { "1~x", "2~x" })]
    public void HtmlTableLeftOpenOrSpanningTheLastColumnKeepsItsRows(string html, string[] expected)
    {
        var rows = new List<string>();
        using var reader = new HTMLDataReader(new StringReader(html), new ElementIdentifier(TagID.table), true);
        // Bounded, so a reader that never reports the end fails instead of hanging.
        while (rows.Count < 10 && reader.Read())
            rows.Add(string.Join("~", reader.GetValues()));
        Assert.Equal(expected, rows);
    }

    [Fact]
    public void MarkdownSeparatorWithAlignmentColons()
    {
        // The separator line with alignment colons is not read as data: one data row, then the
        // end.
        using var reader = new MarkdownDataReader(new StringReader("| A | B |\n|:--|--:|\n| 1 | 2 |\n"));
        Assert.True(reader.Read());
        Assert.Equal(new[] { "1", "2" }, reader.GetValues());
        Assert.False(reader.Read());
    }

    [Fact]
    public void DatesForATextColumnKeepTheirText()
    {
        // A text column converts a DateTime to "yyyy-MM-dd HH:mm:ss". A DateTimeOffset
        // additionally gets its offset, here " +00:30".
        var column = new RecordTable().Columns.Add("When");
        column.TryConvertType(new DateTime(2020, 1, 31, 13, 5, 9), out var value);
        Assert.Equal("2020-01-31 13:05:09", value);
        column.TryConvertType(new DateTimeOffset(2020, 1, 31, 13, 5, 9, TimeSpan.FromMinutes(30)), out value);
        Assert.Equal("2020-01-31 13:05:09 +00:30", value);
    }

    /// <summary>
    /// Builds a table with Name and Key columns, added between BeginEdit and EndEdit. Each row is
    /// added to the table first and then filled.
    /// </summary>
    private static (Table, Column, Column) MakeTable(params (string, string)[] rows)
    {
        var table = new Table();
        table.Columns.BeginEdit();
        var name = table.Columns.Add("Name");
        var key = table.Columns.Add("Key");
        table.Columns.EndEdit();
        foreach (var (n, k) in rows)
        {
            var row = table.CreateRow();
            table.Rows.Add(row);
            row[name] = n;
            row[key] = k;
        }
        return (table, name, key);
    }

    [Fact]
    public void DescendingSortKeepsEqualKeysInOrder()
    {
        // Keys are x,y,x,y,x. Descending puts the y rows b,d first, then the x rows a,c,e, each
        // group in insertion order: "bdace".
        var (table, name, key) = MakeTable(("a", "x"), ("b", "y"), ("c", "x"), ("d", "y"), ("e", "x"));
        var view = table.CreateSimpleView();
        var sort = new RowSortEditable(RowSort.Empty);
        sort.AddBottom(key, SortDirection.Descending);
        view.Rows.Sort = new RowSort(sort);

        Assert.Equal("bdace", string.Concat(Enumerable.Range(0, view.Rows.Count).Select(i => view.Rows[i][name])));
    }

    [Fact]
    public void RowInsertDeleteAreUndone()
    {
        // Removing b gives a,c, and inserting z at 0 gives z,a,c. Rows[2] is then c, which is set
        // to "C": z,a,C.
        var (table, name, key) = MakeTable(("a", "1"), ("b", "2"), ("c", "3"));
        table.BeginCapture();
        table.Rows.RemoveAt(1, true);
        var added = table.CreateRow();
        table.Rows.Insert(0, added);
        added[name] = "z";
        table[2, name] = "C";
        var undo = table.EndCapture();
        Assert.Equal("zaC", Names(table, name));

        // ReverseChanges returns the change set that redoes what it undid. Key "2" on row 1 shows
        // the deleted row came back with all its cells.
        var redo = undo.ReverseChanges();
        Assert.Equal("abc", Names(table, name));
        Assert.Equal("2", table.Rows[1][key]);

        redo.ReverseChanges();
        Assert.Equal("zaC", Names(table, name));
    }

    [Fact]
    public void CellChangedTwiceIsUndoneToItsFirstValue()
    {
        // Both writes happen in one capture, so undo restores "b", not the intermediate "x".
        var (table, name, _) = MakeTable(("a", "1"), ("b", "2"));
        table.BeginCapture();
        table[1, name] = "x";
        table[1, name] = "y";
        table.EndCapture().ReverseChanges();
        Assert.Equal("ab", Names(table, name));
    }

    [Fact]
    public void SeveralRowDeletesAreUndoneInPlace()
    {
        var (table, name, key) = MakeTable(("a", "1"), ("b", "2"), ("c", "3"), ("d", "4"), ("e", "5"));
        table.BeginCapture();
        // From abcde, RemoveAt(1) removes b, then c, and RemoveAt(2) then removes e, leaving "ad".
        // Undo must put each row back at its old index, so Rows[2] has key "3" again.
        table.Rows.RemoveAt(1, true);
        table.Rows.RemoveAt(1, true);
        table.Rows.RemoveAt(2, true);
        var undo = table.EndCapture();
        Assert.Equal("ad", Names(table, name));
        undo.ReverseChanges();
        Assert.Equal("abcde", Names(table, name));
        Assert.Equal("3", table.Rows[2][key]);

        table.BeginCapture();
        // RemoveBlock is called through a view with non-adjacent rows a, c and d, leaving "be".
        table.CreateSimpleView().Rows.RemoveBlock(new[] { table.Rows[0], table.Rows[2], table.Rows[3] });
        Assert.Equal("be", Names(table, name));
        undo = table.EndCapture();
        undo.ReverseChanges();
        Assert.Equal("abcde", Names(table, name));
    }

    /// <summary>
    /// Concatenates the Name cells in table row order.
    /// </summary>
    private static string Names(Table table, Column name)
    {
        return string.Concat(Enumerable.Range(0, table.Rows.Count).Select(i => table.Rows[i][name]));
    }

    [Fact]
    public void ColumnInsertDeleteAreUndone()
    {
        // One capture covers inserting "New" at 0 and removing Key. Undo restores both names and
        // the Key cells, so row 1 reads "2" in column 1.
        var (table, name, key) = MakeTable(("a", "1"), ("b", "2"));
        table.BeginCapture();
        table.Columns.BeginEdit();
        table.Columns.Insert(0, "New", TextType.Text);
        table.Columns.Remove(key);
        table.Columns.EndEdit();
        var undo = table.EndCapture();
        Assert.Equal(new[] { "New", "Name" }, table.Columns.Cast<Column>().Select(c => c.Name).ToArray());

        undo.ReverseChanges();
        Assert.Equal(new[] { "Name", "Key" }, table.Columns.Cast<Column>().Select(c => c.Name).ToArray());
        Assert.Equal("2", table.Rows[1][table.Columns[1]]);
    }
}
