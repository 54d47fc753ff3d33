using System.IO;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Implementation.TableRecord.Extensions;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TabularFormat;
using Xunit;

public class TextTableTests
{
    /// <summary>
    /// The header line becomes the columns. The quoted "Paris, FR" is read without quotes and
    /// written back quoted. Only the edited cell differs from the input, and no trailing newline is
    /// added.
    /// </summary>
    [Fact]
    public void CsvReadEditWriteBack()
    {
        const string csv = "Name,City\nAnn,\"Paris, FR\"\nBob,Oslo";
        var csvTokens = DelimeterSet.CreateCSV();

        using var reader = new TextDataReader(new StringReader(csv), CellParserFactory.FromTokenSet(csvTokens), true);
        var table = reader.FromReader();
        Assert.Equal(new[] { "Name", "City" }, table.Columns.Select(c => c.Name).ToArray());
        Assert.Equal("Paris, FR", table[0, table.Columns[1]]);

        table[1, table.Columns[1]] = "Bergen";

        var output = new StringWriter();
        table.ToWriter(new TextDataWriter(output, csvTokens, LineBreak.Format.NL, LineBreak.Format.NL));
        Assert.Equal("Name,City\nAnn,\"Paris, FR\"\nBob,Bergen", output.ToString());
    }

    /// <summary>
    /// Age is typed Number, so it sorts 9, 30, 100. Sorted as text, "100" &lt; "30" &lt; "9" would
    /// give Bob, Cid, Ann.
    /// </summary>
    [Fact]
    public void TableSortedByColumn()
    {
        var table = new Table();
        table.Columns.BeginEdit();
        var name = table.Columns.Add("Name");
        var age = table.Columns.Add("Age", TextType.Number);
        table.Columns.EndEdit();
        foreach (var (n, a) in new[] { ("Cid", "30"), ("Ann", "9"), ("Bob", "100") })
        {
            var row = table.CreateRow();
            table.Rows.Add(row);
            row[name] = n;
            row[age] = a;
        }

        var view = table.CreateSimpleView();
        var sort = new RowSortEditable(RowSort.Empty);
        sort.AddBottom(age, SortDirection.Ascending);
        view.Rows.Sort = new RowSort(sort);

        Assert.Equal(new[] { "Ann", "Cid", "Bob" }, Enumerable.Range(0, view.Rows.Count).Select(i => view.Rows[i][name]).ToArray());
    }
}
