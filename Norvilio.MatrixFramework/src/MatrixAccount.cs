using System.ComponentModel.DataAnnotations.Schema;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework;

/// <summary>
/// A platform account of the matrix: its credentials and profile, its browser environment, tags,
/// cookie cache and lockout, and the state of the task it runs. Stored in MatrixDbContext; the
/// members marked NotMapped live only while the program runs.
/// </summary>
[ChangeTracking]
public partial class MatrixAccount
{
    public Guid Id { get; set; }

    public SocialPlatform Platform { get; set; } = null!;

    /// <summary>Id of the linked Omni (official API) account; 0 when there is none.</summary>
    public partial long OmniId { get; set; }

    public partial string? RawId { get; set; }
    public partial string? Username { get; set; }
    public partial string? Password { get; set; }
    public partial string? TwoFactorCode { get; set; }
    public partial string? Name { get; set; }
    public partial string? RemarkName { get; set; }
    public partial string? AvatarUrl { get; set; }

    public partial SocialLoginStatus LoginStatus { get; set; }
    public partial MatrixAccountWeightLevel WeightLevel { get; set; }
    public partial List<long> TagIds { get; set; } = [];
    public partial Guid? BrowserId { get; set; }

    /// <summary>Platform data kept for the simulators.</summary>
    public Dictionary<string, string> ExtensionData { get; set; } = [];

    /// <summary>The cookies last read from the environment for this account; null before the first read.</summary>
    public List<MatrixCookie>? CookiesCache { get; set; }

    /// <summary>Unix seconds.</summary>
    public long CreatedAt { get; set; }

    public partial LockoutReason LockoutReason { get; set; }
    public partial DateTimeOffset LockoutEnd { get; set; }

    [NotMapped] public MatrixState State { get; internal set; } = null!;
    [NotMapped] public partial MatrixBrowser? Browser { get; set; }
    [NotMapped] public partial bool IsRunning { get; set; }
    [NotMapped] public partial bool HasError { get; set; }
    /// <summary>Progress text of the running task, or the error of the last one.</summary>
    [NotMapped] public partial string? TaskStatusText { get; set; }
    [NotMapped] public partial MatrixTask? CurrentTask { get; set; }

    public IEnumerable<MatrixTag> Tags => State.Tags.Where(x => TagIds.Contains(x.Id));

    public Dictionary<string, object> Properties { get; } = [];

    public bool IsAnyLockout() => LockoutReason != LockoutReason.None && LockoutEnd > DateTimeOffset.Now;

    public Task UnlockAsync() => State.UpdateAsync(this, x =>
    {
        x.LockoutReason = LockoutReason.None;
        x.LockoutEnd = default;
    });

    public Task StopTaskAsync() => CurrentTask?.CancelAsync() ?? Task.CompletedTask;

    public void ResetTaskStatus()
    {
        HasError = false;
        TaskStatusText = null;
        State.AcceptChanges();
    }

    public Task OpenWindowAsync() => Browser?.OpenWindowAsync(this) ?? Task.CompletedTask;

    public Task DeleteAsync() => State.DeleteAccountAsync(this);

    public string ToDisplayName()
        => !string.IsNullOrWhiteSpace(Name) ? Name : Username ?? RawId ?? $"{Platform.Name} 账号";

    public string ToDisplayRemarkName()
        => !string.IsNullOrWhiteSpace(RemarkName) ? RemarkName : Username is null ? string.Empty : $"@{Username}";

    public string? GetAvatarUrl() => string.IsNullOrWhiteSpace(AvatarUrl) ? null : AvatarUrl;

    /// <summary>
    /// Reads the cookies of the account's platform from its open environment into the cache. Does
    /// nothing when the environment is not open.
    /// </summary>
    public async Task TryUpdateCookieAsync(CancellationToken cancellationToken = default)
    {
        var url = MatrixBrowser.GetHomeUrl(Platform);
        var cookies = Browser is null || url is null ? null : await Browser.GetCookiesAsync(url, cancellationToken).ConfigureAwait(false);
        if (cookies is null)
            return;

        CookiesCache = cookies;
        await State.SaveAsync(this, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>The cache as a Cookie header ("name=value; ..."); null when there is no cache.</summary>
    public async Task<string?> GetCookiesAsStringAsync(CancellationToken cancellationToken = default)
    {
        var cookies = await GetCookiesCacheAsync(cancellationToken).ConfigureAwait(false);
        return cookies is null ? null : string.Join("; ", cookies.Select(x => $"{x.Name}={x.Value}"));
    }

    public Task<IEnumerable<MatrixCookie>?> GetCookiesCacheAsync(CancellationToken cancellationToken = default)
        => Task.FromResult<IEnumerable<MatrixCookie>?>(CookiesCache is { Count: > 0 } ? CookiesCache : null);
}
