/*
 * Checks the SQLite CRUD operator on missing keys, duplicate keys, quoted parameter values, soft
 * deletes, and value types that need conversion. Each test instance creates its own database file
 * in a new temporary folder. It then creates the Contact, Note and Kinds tables from their class
 * definitions inside one update scope. Each test gets its operator from CRUDOperatorCache for one
 * row type and passes the same scope to every call; Dispose closes the scope before it deletes the
 * folder.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using WelmeLio.Core.Data.CRM.Helper;
using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Helper;
using WelmeLio.Core.Data.Macro;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using Xunit;

namespace SQLite.Tests
{
    /// <summary>
    /// The soft-delete test uses this type: after a delete, FetchSingle and FetchAll skip a note
    /// while FetchUpdate still finds it.
    /// </summary>
    [Table("Note")]
    public class Note : ITrackDeleteItem
    {
        [Key]
        public int Id { get; set; }
        [MaxLength(80)]
        public string Text { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public DateTime? DateDeleted { get; set; }
    }

    /// <summary>
    /// Kinds carries a Guid key, a DateTimeOffset, a bool, a decimal and a nullable int, and each
    /// must survive a write and a read.
    /// </summary>
    [Table("Kinds")]
    public class Kinds
    {
        [Key]
        public Guid Id { get; set; }
        public DateTimeOffset At { get; set; }
        public bool Flag { get; set; }
        public decimal Amount { get; set; }
        public int? Count { get; set; }
    }

    public class CrudErrorPathTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sqlite-crud-" + Guid.NewGuid().ToString("N"));
        private readonly SQLiteScopeConnection _scope;

        public CrudErrorPathTests()
        {
            Directory.CreateDirectory(_folder);
            _scope = SQLiteScopeConnection.CreateDataBase(Path.Combine(_folder, "t.db"));
            var parser = new DTOParser();
            // The CREATE TABLE statements are built from each type's table definition and run
            // together in one update scope.
            using (var instance = _scope.EnterUpdate())
            {
                instance.Execute(new TableToSql(_scope.Factory).CreateTableStatement(parser.GetTableDefinition<Contact>()));
                instance.Execute(new TableToSql(_scope.Factory).CreateTableStatement(parser.GetTableDefinition<Note>()));
                instance.Execute(new TableToSql(_scope.Factory).CreateTableStatement(parser.GetTableDefinition<Kinds>()));
            }
        }

        public void Dispose()
        {
            // The scope is disposed first so the database file is closed before the folder holding
            // it is deleted.
            _scope.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MissingKeyGivesNothingAndWritesNothing()
        {
            var crud = CRUDOperatorCache.Operator<Contact>(_scope);
            Assert.Null(crud.FetchSingle(_scope, new { Id = 9 }));
            // FetchUpdate on a missing key returns null, as FetchSingle does.
            Assert.Null(crud.FetchUpdate(_scope, new { Id = 9 }, c => c.Name = "x"));
            Assert.Empty(crud.FetchAll(_scope));

            var made = crud.InsertWhere(_scope, new { Id = 9 }, () => new Contact { Id = 9, Name = "new" });
            // InsertWhere inserts only when no row matches the key. The second call returns the
            // stored row, so its name is still "new" and the table keeps one row.
            var again = crud.InsertWhere(_scope, new { Id = 9 }, () => new Contact { Id = 9, Name = "other" });
            Assert.Equal("new", again.Name);
            Assert.Single(crud.FetchAll(_scope));
        }

        [Fact]
        public void DuplicateKeyInsertFailsAndKeepsTheFirstRow()
        {
            var crud = CRUDOperatorCache.Operator<Contact>(_scope);
            crud.Insert(_scope, new Contact { Id = 1, Name = "Ann" });

            // The failed insert must leave the first row unchanged and the connection usable,
            // which the next insert and the count of two check.
            Assert.ThrowsAny<Exception>(() => crud.Insert(_scope, new Contact { Id = 1, Name = "Bob" }));

            Assert.Equal("Ann", crud.FetchSingle(_scope, new { Id = 1 }).Name);
            crud.Insert(_scope, new Contact { Id = 2, Name = "Cid" });
            Assert.Equal(2, crud.FetchAll(_scope).Count());
        }

        [Fact]
        public void QuotesInParametersAreData()
        {
            var crud = CRUDOperatorCache.Operator<Contact>(_scope);
            // The value mixes single and double quotes, a statement separator and a comment
            // marker; passed as @Name, it must be matched and stored as plain text.
            const string tricky = "x' OR '1'='1\"; DROP TABLE Contact; --";
            crud.Insert(_scope, new[] { new Contact { Id = 1, Name = "Ann" }, new Contact { Id = 2, Name = "Bob" } });

            // The empty result shows the value was compared as one string and not run as part of
            // the SQL.
            Assert.Empty(crud.FetchWhere(_scope, "SELECT * FROM Contact WHERE Name = @Name", new { Name = tricky }));
            crud.Update(_scope, new Contact { Id = 1, Name = tricky });

            Assert.Equal(tricky, crud.FetchWhere(_scope, "SELECT * FROM Contact WHERE Name = @Name", new { Name = tricky }).Single().Name);
            // Row 2 and the table itself are still there after the update.
            Assert.Equal("Bob", crud.FetchSingle(_scope, new { Id = 2 }).Name);
        }

        [Fact]
        public void SoftDeletedRowsAreHiddenAndCanComeBack()
        {
            var crud = CRUDOperatorCache.Operator<Note>(_scope);
            crud.Insert(_scope, new[] { new Note { Id = 1, Text = "a" }, new Note { Id = 2, Text = "b" } });
            // Both delete paths are covered: by entity and by key.
            crud.Delete(_scope, crud.FetchSingle(_scope, new { Id = 1 }));
            crud.DeleteWhere(_scope, new { Id = 2 });

            Assert.Null(crud.FetchSingle(_scope, new { Id = 1 }));
            Assert.Empty(crud.FetchAll(_scope));
            // FetchUpdate still finds a soft-deleted row; the action here changes nothing.
            var hidden = crud.FetchUpdate(_scope, new { Id = 1 }, n => { });
            Assert.NotNull(hidden);

            crud.UnDeleteWhere(_scope, new { Id = 2 });
            // Row 1 is expected back, although only row 2 was undeleted by key; between its delete
            // and this line, row 1 only went through FetchUpdate with an empty action.
            Assert.Equal(new[] { 1, 2 }, crud.FetchAll(_scope).Select(n => n.Id).OrderBy(i => i).ToArray());
        }

        [Fact]
        public void GuidOffsetAndNullValuesReadBack()
        {
            var crud = CRUDOperatorCache.Operator<Kinds>(_scope);
            var id = Guid.NewGuid();
            // The offset is the local zone's base offset. DateTimeOffset equality compares the
            // instant, so the check passes even if the same moment is read back under another
            // offset.
            var at = new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeZoneInfo.Local.BaseUtcOffset);
            crud.Insert(_scope, new Kinds { Id = id, At = at, Flag = true, Amount = 12.5m });

            var back = crud.FetchSingle(_scope, new { Id = id });
            Assert.Equal(at, back.At);
            Assert.True(back.Flag);
            Assert.Equal(12.5m, back.Amount);
            // Count was never set, so null must be stored and read back as null, not as 0.
            Assert.Null(back.Count);
        }
    }
}
