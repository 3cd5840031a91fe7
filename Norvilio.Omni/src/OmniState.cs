using Norvilio.Omni.Services;

namespace Norvilio.Omni;

/// <summary>
/// The user's Omni data, kept beside the matrix (MatrixState.Properties["omni"]): the authorized
/// accounts, the quick replies and the stats.
/// </summary>
public partial class OmniState(IOmniQueryService query, IOmniCoreService core, IOmniStatsService stats,
    IOmniQuickReplyService quickReplies)
{
    private bool _loaded;

    public IReadOnlyList<OmniAccount> Accounts { get; private set; } = [];

    public List<OmniQuickReply> QuickReplies { get; private set; } = [];

    public OmniStats Stats { get; private set; } = new([]);

    /// <summary>
    /// Reads the accounts, with their authorization and insights.
    /// </summary>
    public async Task LoadAccountsAsync(CancellationToken cancellationToken = default)
    {
        var accounts = await query.GetAccountsAsync(true, cancellationToken).ConfigureAwait(false);
        Accounts = accounts.Select(x => new OmniAccount(core, x)).ToList();
    }

    /// <summary>
    /// Reads the quick replies and stats the first time; later calls keep them. The accounts are read
    /// with the matrix's (MatrixOmniExtensions.RefreshOmniAccountsAsync).
    /// </summary>
    public async Task EnsureLoadedAsync()
    {
        if (_loaded)
            return;
        QuickReplies = (await quickReplies.GetAllAsync(default).ConfigureAwait(false))
            .Select(x => new OmniQuickReply(this) { Id = x.Id, Text = x.Text ?? "" }).ToList();
        Stats = new OmniStats(await stats.GetStatsAsync().ConfigureAwait(false));
        _loaded = true;
    }

    public async Task DeleteQuickReplyAsync(OmniQuickReply reply)
    {
        await quickReplies.DeleteAsync(reply.Id).ConfigureAwait(false);
        QuickReplies.Remove(reply);
    }
}
