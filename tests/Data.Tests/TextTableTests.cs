/*
 * Round-trip tests for the text-table storage. A CSV is read, edited and written back, and a typed
 * numeric column is sorted. BufferTable and RecordTable contents are saved with WriteBinary and
 * reloaded through private subclasses. Each subclass passes a factory to its base constructor,
 * which uses it to create columns and rows while reading the stream.
 */
using System;
using System.IO;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Implementation.TableBuffer;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Implementation.TableRecord.Extensions;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Storage;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TabularFormat;
using Xunit;

public class TextTableTests
{
    [Fact]
    public void CsvReadEditWriteBack()
    {
        // The quoted "Paris, FR" is read as one cell and written back quoted. The header line is
        // written, and no newline follows the last row.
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

    [Fact]
    public void TableSortedByColumn()
    {
        var table = new Table();
        table.Columns.BeginEdit();
        var name = table.Columns.Add("Name");
        // Age is a Number column, so 9, 30 and 100 sort numerically. As plain text, "100" would
        // come first.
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

    /// <summary>
    /// The base constructor reads the table from the BinaryReader. The factory creates DataColumn
    /// and BufferRow objects in three ways: new, copied from an existing column or row, or read
    /// from the stream.
    /// </summary>
    private sealed class LoadedBufferTable : DataStore<DataColumn, BufferRow>
    {
        public LoadedBufferTable(BinaryReader reader) : base(reader, new Factory()) { }

        private sealed class Factory : IDataEntityFactory
        {
            public IDataColumn CreateColumn(IDataColumnCollection owner) => new DataColumn(owner);
            public IDataColumn CreateColumn(IDataColumnCollection owner, IColumnEx column) => new DataColumn(owner, column, false);
            public IDataColumn CreateColumn(IDataColumnCollection owner, BinaryReader reader) => new DataColumn(owner, reader);
            public IDataRow CreateRow(IDataStore store) => new BufferRow(store);
            public IDataRow CreateRow(IDataStore store, IRowEx row) => new BufferRow(store, row);
            public IDataRow CreateRow(IDataStore store, BinaryReader reader) => new BufferRow(store, reader);
        }
    }

    [Fact]
    public void BufferTableValuesSurviveSaveAndLoad()
    {
        // One row holds a value of each of five storage types. After loading, its values are
        // compared with the loaded row's.
        var table = new BufferTable();
        var row = new BufferRow(table);
        table.Rows.Add(row);
        row[table.Columns.Add("Float", StorageType.Float)] = 2.5;
        row[table.Columns.Add("Guid", StorageType.UniqueIdentifier)] = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
        row[table.Columns.Add("Time", StorageType.Time)] = TimeSpan.FromMinutes(90);
        row[table.Columns.Add("Offset", StorageType.DateTimeOffset)] = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.FromHours(2));
        row[table.Columns.Add("Binary", StorageType.Binary)] = new byte[] { 1, 2, 3 };

        // Position is reset to 0 so the loader reads from the start of what was just written.
        var stream = new MemoryStream();
        table.WriteBinary(new BinaryWriter(stream));
        stream.Position = 0;
        var loaded = new LoadedBufferTable(new BinaryReader(stream));

        Assert.Equal(row.GetValues(), loaded.Rows[0].GetValues());
    }

    /// <summary>
    /// The same loader shape for a TextStore with RecordRow. Its factory copies rows from an
    /// ITextRow rather than an IRowEx.
    /// </summary>
    private sealed class LoadedRecordTable : TextStore<DataColumn, RecordRow>
    {
        public LoadedRecordTable(BinaryReader reader) : base(reader, new Factory()) { }

        private sealed class Factory : ITextEntityFactory
        {
            public IDataColumn CreateColumn(IDataColumnCollection owner) => new DataColumn(owner);
            public IDataColumn CreateColumn(IDataColumnCollection owner, IColumnEx column) => new DataColumn(owner, column, false);
            public IDataColumn CreateColumn(IDataColumnCollection owner, BinaryReader reader) => new DataColumn(owner, reader);
            public ITextRow CreateRow(ITextStore store) => new RecordRow(store);
            public ITextRow CreateRow(ITextStore store, ITextRow row) => new RecordRow(store, row);
            public ITextRow CreateRow(ITextStore store, BinaryReader reader) => new RecordRow(store, reader);
        }
    }

    [Fact]
    public void LoadedTextStoreGivesNewRowUnusedID()
    {
        // After one saved row is loaded back, a row created on the loaded table must get an ID
        // different from the loaded row's.
        var table = new RecordTable(1);
        table.Rows.Add(table.CreateRow());
        var stream = new MemoryStream();
        table.WriteBinary(new BinaryWriter(stream));
        stream.Position = 0;
        var loaded = new LoadedRecordTable(new BinaryReader(stream));

        Assert.NotEqual(loaded.Rows[0].ID, loaded.CreateRow().ID);
    }
}
