/*
 * Wraps an EF Core database transaction behind ITransaction and forwards each commit, rollback and
 * dispose call to it unchanged.
 */
using Microsoft.EntityFrameworkCore.Storage;
using IDbContextTransaction = Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction;

namespace Welrevel.Extensions.EntityFrameworkCore;

public class EFCoreTransaction : ITransaction, IDisposable, IAsyncDisposable
{
    private IDbContextTransaction Transaction { get; }

    public EFCoreTransaction(IDbContextTransaction transaction)
    {
        Transaction = transaction;
    }

    public void Commit()
    {
        Transaction.Commit();
    }

    public Task CommitAsync(CancellationToken cancellationToken = default)
    {
        return Transaction.CommitAsync(cancellationToken);
    }

    public void Rollback()
    {
        Transaction.Rollback();
    }

    public Task RollbackAsync(CancellationToken cancellationToken = default)
    {
        return Transaction.RollbackAsync(cancellationToken);
    }

    /// <summary>
    /// Both disposal methods are explicit interface implementations, so they are reached through
    /// IDisposable, IAsyncDisposable or ITransaction, for example by a using statement, and they
    /// dispose the wrapped transaction.
    /// </summary>
    void IDisposable.Dispose() => Transaction.Dispose();
    ValueTask IAsyncDisposable.DisposeAsync() => Transaction.DisposeAsync();
}
