using Norvilio.Omni.Services;
using Norvilio.SocialSdk.Official;

namespace Norvilio.Omni;

/// <summary>
/// An official-API account the user authorized in Omni; a matrix account links one by its OmniId.
/// </summary>
public class OmniAccount
{
    private readonly IOmniCoreService _core;

    internal OmniAccount(IOmniCoreService core, OmniApiAccount account)
    {
        _core = core;
        Id = account.Id;
        Platform = SocialOfficialApiPlatform.All.First(x => x.Id == account.Platform);
        RawId = account.RawId;
        Name = account.Name;
        IsAuthorized = account.IsAuthorized;
        Insight = account.Insight ?? new();
    }

    public long Id { get; }

    public SocialOfficialApiPlatform Platform { get; }

    /// <summary>The account's id on its platform.</summary>
    public string RawId { get; }

    public string? Name { get; }

    /// <summary>Whether the account's authorization of the official API still holds.</summary>
    public bool IsAuthorized { get; set; }

    /// <summary>The account's counts (followers, views, ...) as last read.</summary>
    public SocialUserStats Insight { get; }

    /// <summary>
    /// Reads the account's insights again; without <paramref name="force"/>, only when none has been read yet.
    /// </summary>
    public async Task RefreshInsightAsync(bool force)
    {
        if (!force && Insight.UpdatedAt != 0)
            return;
        Insight.Populate(await _core.GetUserInsightAsync(Id).ConfigureAwait(false));
    }
}
