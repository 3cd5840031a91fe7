using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.Autorun.Tests.Common;

public class DbContextMigratiorTests
{
    public class Note
    {
        public int Id { get; set; }
        public string Text { get; set; } = "";
        public int Stars { get; set; }
    }

    class NoteContext(DbContextOptions options) : DbContext(options)
    {
        public DbSet<Note> Notes => Set<Note>();
    }

    [Fact]
    public async Task ATableRebuiltForANewSchemaKeepsItsRowsAndTheirIds()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("migrate").FullName, "notes.db");
        using (var connection = new SqliteConnection($"Data Source={path}"))
        {
            connection.Open();
            using var create = connection.CreateCommand();
            // An older version's table: Text could be null, there was no Stars, and row 2 was deleted.
            create.CommandText = """
                CREATE TABLE "Notes"("Id" INTEGER NOT NULL CONSTRAINT "PK_Notes" PRIMARY KEY AUTOINCREMENT, "Text" TEXT NULL);
                INSERT INTO "Notes" ("Id", "Text") VALUES (1, 'kept'), (3, NULL);
                """;
            create.ExecuteNonQuery();
        }
        SqliteConnection.ClearAllPools();

        await using var db = new NoteContext(new DbContextOptionsBuilder().UseSqlite($"Data Source={path}").Options);
        await new DbContextMigratior(db, NullLogger.Instance).MigrateAsync();

        var notes = await db.Notes.OrderBy(x => x.Id).Select(x => new { x.Id, x.Text, x.Stars }).ToListAsync();
        Assert.Equal([new { Id = 1, Text = "kept", Stars = 0 }, new { Id = 3, Text = "", Stars = 0 }], notes);
    }
}
