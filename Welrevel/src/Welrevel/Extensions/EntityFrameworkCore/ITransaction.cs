/*
 * Database transaction with sync and async commit and rollback, disposed once finished.
 */
namespace Welrevel.Extensions.EntityFrameworkCore;

public interface ITransaction : IDisposable
{
    public void Commit();
    public void Rollback();

    public Task CommitAsync(CancellationToken cancellationToken = default);

    public Task RollbackAsync(CancellationToken cancellationToken = default);
}
