/*
 * Begins transactions on the DbContext it was given and returns each one wrapped in an
 * EFCoreTransaction, so callers commit or roll back through ITransaction without touching EF Core
 * transaction types.
 */
using Microsoft.EntityFrameworkCore;

namespace Welrevel.Extensions.EntityFrameworkCore;

public class EFCoreUnitOfWork : IUnitOfWork
{
    private DbContext DbContext { get; }

    public EFCoreUnitOfWork(DbContext dbContext)
    {
        DbContext = dbContext;
    }

    public ITransaction BeginTransaction()
    {
        var transaction = DbContext.Database.BeginTransaction();
        return new EFCoreTransaction(transaction);
    }

    public async Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default)
    {
        var transaction = await DbContext.Database.BeginTransactionAsync(cancellationToken);
        return new EFCoreTransaction(transaction);
    }
}
