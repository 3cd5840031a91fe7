using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.Autorun.Tests.Common;

public class UnitOfWorkTests
{
    public class Note
    {
        public int Id { get; set; }
        public string Text { get; set; } = "";
    }

    class NoteContext(DbContextOptions options) : DbContext(options)
    {
        public DbSet<Note> Notes => Set<Note>();
    }

    [Fact]
    public async Task CommittedWorkStaysAndRolledBackWorkGoes()
    {
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        using var db = new NoteContext(new DbContextOptionsBuilder().UseSqlite(connection).Options);
        db.Database.EnsureCreated();
        IUnitOfWork unitOfWork = new EFCoreUnitOfWork(db);

        using (var transaction = await unitOfWork.BeginTransactionAsync())
        {
            db.Notes.Add(new Note { Text = "kept" });
            await db.SaveChangesAsync();
            await transaction.CommitAsync();
        }
        using (var transaction = unitOfWork.BeginTransaction())
        {
            db.Notes.Add(new Note { Text = "dropped" });
            db.SaveChanges();
            transaction.Rollback();
        }
        db.ChangeTracker.Clear();

        Assert.Equal(["kept"], db.Notes.Select(x => x.Text).ToList());
    }
}
