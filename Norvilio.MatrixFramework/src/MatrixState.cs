using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Stores;
using SourceGeneration.ChangeTracking;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework;

/// <summary>
/// The matrix: accounts, their browser environments, proxies and tags, loaded from MatrixDbContext.
/// Every change goes through here, is written to the database and then accepted, so the screens
/// that watch the state follow it.
/// </summary>
[ChangeTracking]
public partial class MatrixState
{
    private readonly IDbContextFactory<MatrixDbContext> _dbFactory;
    private readonly ILogger<MatrixState> _logger;
    private readonly SemaphoreSlim _lock = new(1, 1);

    public MatrixState(MatrixOptions options, IDbContextFactory<MatrixDbContext> dbFactory, IServiceProvider services, ILogger<MatrixState> logger)
    {
        Options = options;
        Services = services;
        ProxyCore = new MatrixProxyCore(options);
        _dbFactory = dbFactory;
        _logger = logger;
    }

    public MatrixOptions Options { get; }

    public IServiceProvider Services { get; }

    public MatrixProxyCore ProxyCore { get; }

    public partial LoadState LoadState { get; set; }

    public partial ChangeTrackingList<MatrixAccount> Accounts { get; set; } = [];

    public partial ChangeTrackingList<MatrixBrowser> Browsers { get; set; } = [];

    public partial ChangeTrackingList<MatrixProxy> Proxies { get; set; } = [];

    public partial ChangeTrackingList<MatrixTag> Tags { get; set; } = [];

    public AccountFilterCondition FilterCondition { get; set; } = new();

    public Dictionary<string, object> Properties { get; } = [];

    /// <summary>
    /// Creates or updates the database, then reads everything into the state. Runs once.
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        if (LoadState != LoadState.Initial)
            return;
        LoadState = LoadState.Loading;
        AcceptChanges();

        await using var db = await _dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        await new DbContextMigratior(db, _logger).MigrateAsync(cancellationToken).ConfigureAwait(false);

        var tags = await db.Tags.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        var proxies = await db.Proxies.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        var browsers = await db.Browsers.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        var accounts = await db.Accounts.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);

        foreach (var browser in browsers)
            browser.State = this;
        foreach (var account in accounts)
        {
            account.State = this;
            account.Browser = browsers.FirstOrDefault(x => x.Id == account.BrowserId);
        }

        Tags = [.. tags];
        Proxies = [.. proxies];
        Browsers = [.. browsers.OrderBy(x => x.CreatedAt)];
        Accounts = [.. accounts.OrderBy(x => x.CreatedAt)];
        ProxyCore.Apply(Proxies);
        LoadState = LoadState.Loaded;
        AcceptChanges();
    }

    public Task<MatrixAccount?> GetAccountAsync(Guid id)
        => Task.FromResult(Accounts.FirstOrDefault(x => x.Id == id));

    /// <summary>
    /// The tags of a kind with the number of accounts (or environments) that carry each.
    /// </summary>
    public List<MatrixTagAssociation> GetTagAssociations(MatrixTagType type)
    {
        var tagged = type == MatrixTagType.Account
            ? Accounts.Select(x => x.TagIds)
            : Browsers.Select(x => x.TagIds);
        var lists = tagged.ToList();
        return Tags.Where(x => x.Type == type)
            .Select(x => new MatrixTagAssociation { Tag = x, Associations = lists.Count(ids => ids.Contains(x.Id)) })
            .ToList();
    }

    public async Task ClearBrowserCacheAsync()
    {
        foreach (var browser in Browsers.ToList())
            await browser.ClearCacheAsync().ConfigureAwait(false);
    }

    #region Accounts and environments

    /// <summary>
    /// Adds accounts, each with a new environment of its own unless it already has one.
    /// </summary>
    public async Task AddAccountsAsync(IEnumerable<MatrixAccount> accounts, CancellationToken cancellationToken = default)
    {
        var items = accounts.ToList();
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var browsers = new List<MatrixBrowser>();
        foreach (var account in items)
        {
            if (account.Id == Guid.Empty)
                account.Id = Guid.NewGuid();
            if (account.CreatedAt == 0)
                account.CreatedAt = now;
            account.State = this;
            if (account.Browser is null)
            {
                account.Browser = new MatrixBrowser { Id = Guid.NewGuid(), Name = account.ToDisplayName(), CreatedAt = now, State = this };
                browsers.Add(account.Browser);
            }
            account.BrowserId = account.Browser.Id;
        }

        await WriteAsync(db =>
        {
            db.Browsers.AddRange(browsers);
            db.Accounts.AddRange(items);
        }, cancellationToken).ConfigureAwait(false);

        foreach (var browser in browsers)
            Browsers.Add(browser);
        foreach (var account in items)
            Accounts.Add(account);
        AcceptChanges();
    }

    /// <summary>
    /// Adds a blank environment with no account.
    /// </summary>
    public async Task<MatrixBrowser> AddBrowserAsync(string? name = null)
    {
        var browser = new MatrixBrowser { Id = Guid.NewGuid(), Name = name ?? "新环境", CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), State = this };
        await WriteAsync(db => db.Browsers.Add(browser)).ConfigureAwait(false);
        Browsers.Add(browser);
        AcceptChanges();
        return browser;
    }

    /// <summary>
    /// Deletes the account; its environment goes with it when no other account uses it.
    /// </summary>
    public async Task DeleteAccountAsync(MatrixAccount account)
    {
        await account.StopTaskAsync().ConfigureAwait(false);
        var browser = account.Browser;
        var deleteBrowser = browser is not null && browser.LinkedAccounts.All(x => x == account);
        await WriteAsync(db =>
        {
            db.Accounts.Remove(account);
            if (deleteBrowser)
                db.Browsers.Remove(browser!);
        }).ConfigureAwait(false);

        Accounts.Remove(account);
        if (deleteBrowser)
        {
            await browser!.DeleteDataAsync().ConfigureAwait(false);
            Browsers.Remove(browser);
        }
        AcceptChanges();
    }

    /// <summary>
    /// Deletes an environment that no account uses, with its data.
    /// </summary>
    public async Task DeleteBrowserAsync(MatrixBrowser browser)
    {
        if (browser.LinkedAccounts.Count > 0)
            throw new InvalidOperationException("环境中还有账号，无法删除");
        await WriteAsync(db => db.Browsers.Remove(browser)).ConfigureAwait(false);
        Browsers.Remove(browser);
        await browser.DeleteDataAsync().ConfigureAwait(false);
        AcceptChanges();
    }

    /// <summary>
    /// Applies <paramref name="update"/> to the account and writes it.
    /// </summary>
    public Task UpdateAsync(MatrixAccount account, Action<MatrixAccount> update, CancellationToken cancellationToken = default)
    {
        update(account);
        return SaveAsync(account, cancellationToken);
    }

    public async Task UpdateAsync(IEnumerable<MatrixAccount> accounts, Action<MatrixAccount> update, CancellationToken cancellationToken = default)
    {
        var items = accounts.ToList();
        items.ForEach(update);
        await WriteAsync(db => db.Accounts.UpdateRange(items), cancellationToken).ConfigureAwait(false);
        AcceptChanges();
    }

    public Task UpdateAsync(MatrixBrowser browser, Action<MatrixBrowser> update, CancellationToken cancellationToken = default)
    {
        update(browser);
        return SaveAsync(browser, cancellationToken);
    }

    public async Task SaveAsync(MatrixAccount account, CancellationToken cancellationToken = default)
    {
        account.BrowserId = account.Browser?.Id;
        await WriteAsync(db => db.Accounts.Update(account), cancellationToken).ConfigureAwait(false);
        AcceptChanges();
    }

    public async Task SaveAsync(MatrixBrowser browser, CancellationToken cancellationToken = default)
    {
        await WriteAsync(db => db.Browsers.Update(browser), cancellationToken).ConfigureAwait(false);
        AcceptChanges();
    }

    #endregion

    #region Tags

    public async Task<MatrixTag> AddTagAsync(string name, MatrixTagType type)
    {
        var tag = new MatrixTag { Name = name.Trim(), Type = type };
        await WriteAsync(db => db.Tags.Add(tag)).ConfigureAwait(false);
        Tags.Add(tag);
        AcceptChanges();
        return tag;
    }

    public async Task RenameTagAsync(MatrixTag tag, string name)
    {
        tag.Name = name.Trim();
        await WriteAsync(db => db.Tags.Update(tag)).ConfigureAwait(false);
        Tags[Tags.IndexOf(tag)] = tag;
        AcceptChanges();
    }

    /// <summary>
    /// Deletes the tag and takes it off every account and environment.
    /// </summary>
    public async Task DeleteTagAsync(MatrixTag tag)
    {
        var accounts = Accounts.Where(x => x.TagIds.Contains(tag.Id)).ToList();
        var browsers = Browsers.Where(x => x.TagIds.Contains(tag.Id)).ToList();
        foreach (var account in accounts)
            account.TagIds = account.TagIds.Where(x => x != tag.Id).ToList();
        foreach (var browser in browsers)
            browser.TagIds = browser.TagIds.Where(x => x != tag.Id).ToList();

        await WriteAsync(db =>
        {
            db.Tags.Remove(tag);
            db.Accounts.UpdateRange(accounts);
            db.Browsers.UpdateRange(browsers);
        }).ConfigureAwait(false);
        Tags.Remove(tag);
        AcceptChanges();
    }

    #endregion

    #region Proxies

    public async Task AddProxyAsync(MatrixProxy proxy)
    {
        if (proxy.Id == Guid.Empty)
            proxy.Id = Guid.NewGuid();
        proxy.CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (!string.IsNullOrEmpty(proxy.Username))
            proxy.LocalPort = MatrixProxyCore.GetFreePort();
        await WriteAsync(db => db.Proxies.Add(proxy)).ConfigureAwait(false);
        Proxies.Add(proxy);
        ProxyCore.Apply(Proxies);
        AcceptChanges();
    }

    /// <summary>
    /// Deletes the proxy; the environments that used it go out directly.
    /// </summary>
    public async Task DeleteProxyAsync(MatrixProxy proxy)
    {
        var browsers = Browsers.Where(x => x.ProxyId == proxy.Id).ToList();
        foreach (var browser in browsers)
            browser.ProxyId = null;
        await WriteAsync(db =>
        {
            db.Proxies.Remove(proxy);
            db.Browsers.UpdateRange(browsers);
        }).ConfigureAwait(false);
        Proxies.Remove(proxy);
        ProxyCore.Apply(Proxies);
        AcceptChanges();
    }

    #endregion

    private async Task WriteAsync(Action<MatrixDbContext> write, CancellationToken cancellationToken = default)
    {
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await using var db = await _dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
            write(db);
            await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _lock.Release();
        }
    }
}
