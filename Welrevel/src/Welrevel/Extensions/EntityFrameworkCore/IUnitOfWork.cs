/*
 * Opens a transaction, synchronously or asynchronously, returned as ITransaction.
 */
namespace Welrevel.Extensions.EntityFrameworkCore;

public interface IUnitOfWork
{
    public ITransaction BeginTransaction();

    public Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default);
}
