/*
 * Exercises the SQLite data layer. A table built from an annotated class is created in a new
 * database file, then filled and read back through a cached CRUD operator. The file is then
 * reopened to show that the rows persisted. The other tests check single strings from the value
 * and field formatters and the typed DataRow getter. Only the first test touches disk, and it
 * works in its own temporary folder, which the finally block removes.
 */
using System;
using System.Data;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using WelmeLio.Core.Data.CRM.Helper;
using WelmeLio.Core.Data.Dialect.Common;
using WelmeLio.Core.Data.Direct.Extensions;
using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Helper;
using WelmeLio.Core.Data.Macro;
using Xunit;

namespace SQLite.Tests
{
    /// <summary>
    /// Its attributes give the table name, the key and the length of Name when the table definition
    /// is built.
    /// </summary>
    [Table("Contact")]
    public class Contact
    {
        [Key]
        public int Id { get; set; }
        [MaxLength(50)]
        public string Name { get; set; }
        public DateTime Born { get; set; }
    }

    public class SQLiteFactoryTests
    {
        [Fact]
        public void DatabaseFileStoresAndReadsBackRecords()
        {
            // A fresh GUID-named folder keeps repeated or parallel runs from sharing a database
            // file.
            var folder = Path.Combine(Path.GetTempPath(), "sqlite-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "contacts.db");
            try
            {
                // CreateDataBase must create the file itself, which is checked before any table
                // exists.
                using (var scope = SQLiteScopeConnection.CreateDataBase(file))
                {
                    Assert.True(File.Exists(file));

                    var table = new DTOParser().GetTableDefinition<Contact>();
                    using (var instance = scope.EnterUpdate())
                        instance.Execute(new TableToSql(scope.Factory).CreateTableStatement(table));

                    var crud = CRUDOperatorCache.Operator<Contact>(scope);
                    // The second name carries an apostrophe, so the insert must quote it correctly
                    // for the read-back to match.
                    crud.Insert(scope, new[]
                    {
                        new Contact { Id = 1, Name = "Ann", Born = new DateTime(1980, 5, 17) },
                        new Contact { Id = 2, Name = "O'Neil", Born = new DateTime(1975, 1, 2) },
                    });

                    var all = crud.FetchAll(scope).OrderBy(c => c.Id).ToList();
                    Assert.Equal(new[] { "Ann", "O'Neil" }, all.Select(c => c.Name));
                    Assert.Equal(new DateTime(1980, 5, 17), all[0].Born);

                    var second = crud.FetchSingle(scope, new { Id = 2 });
                    Assert.Equal(new DateTime(1975, 1, 2), second.Born);
                }
                // Reopening after the first scope is disposed shows the two rows were written to
                // the file, not just held by the connection.
                using (var reopened = SQLiteScopeConnection.OpenDataBase(file))
                    Assert.Equal(2, CRUDOperatorCache.Operator<Contact>(reopened).FetchAll(reopened).Count());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DateTimeOffsetLiteralKeepsASubHourOffset()
        {
            // The sign and the minutes of the offset must both survive: 30 minutes shows as
            // +00:30, and minus 5 h 30 min as -05:30.
            var formatter = new FormatterValue(null);
            Assert.Equal("'2020-01-02  03:04:05 +00:30'", formatter.ToValue(new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.FromMinutes(30))));
            Assert.Equal("'2020-01-02  03:04:05 -00:30'", formatter.ToValue(new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.FromMinutes(-30))));
            Assert.Equal("'2020-01-02  03:04:05 -05:30'", formatter.ToValue(new DateTimeOffset(2020, 1, 2, 3, 4, 5, new TimeSpan(-5, -30, 0))));
        }

        [Fact]
        public void CharLiteralDoublesAQuote()
        {
            // A quote char becomes a quoted literal with the quote doubled, four quote characters
            // in all.
            Assert.Equal("''''", new FormatterValue(null).ToValue('\''));
        }

        [Fact]
        public void ByteArrayLiteralIsABlob()
        {
            Assert.Equal("X'0AFF'", new SQLiteDataObjectFactory().FormatterValue.ToValue(new byte[] { 0x0A, 0xFF }));
        }

        [Fact]
        public void FloatFieldDefinitionHasNoSize()
        {
            var field = new WelmeLio.Core.Data.Schema.Structure.Table().Fields.Add("Rate");
            field.FieldType = WelmeLio.Core.Data.Schema.Shared.FieldType.Float;
            Assert.Equal("Double NULL", new SQLiteDataObjectFactory().FormatterField.FieldDefinition(field));
        }

        [Fact]
        public void DecimalFieldDefinitionWithoutPrecisionHasNoSize()
        {
            var field = new WelmeLio.Core.Data.Schema.Structure.Table().Fields.Add("Price");
            field.FieldType = WelmeLio.Core.Data.Schema.Shared.FieldType.Decimal;
            Assert.Equal("Decimal NULL", new SQLiteDataObjectFactory().FormatterField.FieldDefinition(field));
        }

        [Fact]
        public void NullableRowGetterReturnsTheStoredValue()
        {
            var table = new DataTable();
            table.Columns.Add("Count", typeof(long));
            var row = table.Rows.Add(5L);
            // The column holds a long while int? is asked for, so the getter must convert instead
            // of returning the null default.
            Assert.Equal(5, row.GetValue<int?>("Count", null));
        }
    }
}
