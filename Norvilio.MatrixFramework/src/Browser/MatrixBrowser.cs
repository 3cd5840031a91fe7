using System.ComponentModel.DataAnnotations.Schema;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Browser;

/// <summary>
/// A browser environment: its own user-data folder under MatrixOptions.UserDataDirectory, its
/// proxy and tags, the accounts signed in to it and the screenshot of its window.
/// </summary>
[ChangeTracking]
public partial class MatrixBrowser
{
    public Guid Id { get; set; }

    public partial string? Name { get; set; }

    /// <summary>Unix seconds.</summary>
    public long CreatedAt { get; set; }

    /// <summary>Unix seconds of the last screenshot; 0 when there is none.</summary>
    public partial long ScreenshotAt { get; set; }

    public partial Guid? ProxyId { get; set; }

    public partial List<long> TagIds { get; set; } = [];

    [NotMapped] public MatrixState State { get; internal set; } = null!;

    public MatrixProxy? Proxy => ProxyId is null ? null : State.Proxies.FirstOrDefault(x => x.Id == ProxyId);

    public IEnumerable<MatrixTag> Tags => State.Tags.Where(x => TagIds.Contains(x.Id));

    public List<MatrixAccount> LinkedAccounts => State.Accounts.Where(x => x.Browser == this).ToList();

    public string UserDataFolder => Path.Combine(
        State.Options.UserDataDirectory ?? throw new InvalidOperationException("未设置数据存储位置"), Id.ToString("N"));

    public string ScreenshotPath => Path.Combine(State.Options.ScreenshotDirectory, $"{Id}.png");

    /// <summary>
    /// Deletes the caches of the environment's browser (not its cookies or storage).
    /// </summary>
    public Task ClearCacheAsync() => Task.Run(() =>
    {
        if (State.Options.UserDataDirectory is null || !Directory.Exists(UserDataFolder))
            return;

        foreach (var directory in Directory.EnumerateDirectories(UserDataFolder, "*", SearchOption.AllDirectories)
                     .Where(x => Path.GetFileName(x) is "Cache" or "Code Cache" or "GPUCache" or "DawnCache" or "ShaderCache")
                     .ToList())
        {
            if (Directory.Exists(directory))
                Directory.Delete(directory, true);
        }
    });

    /// <summary>
    /// The environment's cookies: read from its window when open, else its accounts' caches.
    /// </summary>
    public async Task<List<MatrixCookie>> GetAllCookiesAsync(CancellationToken cancellationToken = default)
        => await GetCookiesAsync(null, cancellationToken).ConfigureAwait(false)
           ?? LinkedAccounts.SelectMany(x => x.CookiesCache ?? []).DistinctBy(x => (x.Name, x.Domain, x.Path)).ToList();

    /// <summary>
    /// Stores the cookies as the cache of the environment's accounts and sets them in its window
    /// when open.
    /// </summary>
    public async Task ImportCookiesAsync(List<MatrixCookie> cookies)
    {
        foreach (var account in LinkedAccounts)
            await State.UpdateAsync(account, x => x.CookiesCache = cookies).ConfigureAwait(false);
        await SetCookiesAsync(cookies).ConfigureAwait(false);
    }

    /// <summary>
    /// Closes the window and deletes the environment's data and screenshot; its accounts are
    /// signed out.
    /// </summary>
    public async Task ResetEnvironmentAsync()
    {
        await DeleteDataAsync().ConfigureAwait(false);
        ScreenshotAt = 0;
        await State.SaveAsync(this).ConfigureAwait(false);
        foreach (var account in LinkedAccounts)
        {
            await State.UpdateAsync(account, x =>
            {
                x.CookiesCache = null;
                x.LoginStatus = SocialSdk.SocialLoginStatus.Initial;
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Closes the window and deletes the user-data folder and the screenshot.
    /// </summary>
    internal async Task DeleteDataAsync()
    {
        await CloseWindowAsync().ConfigureAwait(false);
        if (State.Options.UserDataDirectory is not null && Directory.Exists(UserDataFolder))
            Directory.Delete(UserDataFolder, true);
        if (File.Exists(ScreenshotPath))
            File.Delete(ScreenshotPath);
    }
}
