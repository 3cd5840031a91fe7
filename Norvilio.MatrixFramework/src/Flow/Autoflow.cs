using System.ComponentModel.DataAnnotations.Schema;
using Norvilio.AI;
using Norvilio.MatrixFramework.Business;
using Norvilio.SocialSdk;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// An autoflow: one business run on one platform (kept in the flow database with its options,
/// search terms and risk records). Every change goes through the manager, which saves it.
/// </summary>
[ChangeTracking]
public partial class Autoflow
{
    /// <summary>At most this many enabled terms of a type; more are dropped.</summary>
    public const int MaxSearchTerms = 400;

    private CancellationTokenSource? _generating;

    public long Id { get; set; }

    public SocialPlatformId PlatformId { get; set; }

    public long BusinessScopeId { get; set; }

    public long CreatedAt { get; set; }

    public SocialPlatform Platform => SocialPlatform.GetPlatform(PlatformId);

    public BusinessScope BusinessScope { get; set; } = null!;

    public AutoflowOptions Options { get; set; } = new();

    public MatrixPlatformApiSupports PlatformSupports => MatrixPlatformApiSupports.GetSupports(PlatformId);

    [NotMapped] public partial AutoflowStatus Status { get; set; }

    [NotMapped] public partial ChangeTrackingList<AutoflowSearchTerm> SearchTerms { get; set; } = [];

    [NotMapped] public partial bool IsSearchTermsGenerating { get; set; }

    /// <summary>The flow's lockouts that have not ended.</summary>
    [NotMapped] public partial ChangeTrackingList<RiskRecord> RiskRecords { get; set; } = [];

    [NotMapped] internal AutoflowManager Manager { get; set; } = null!;

    /// <summary>
    /// Asks the running flow to stop; it is Off once its run has ended.
    /// </summary>
    public void Stop()
    {
        if (Status != AutoflowStatus.Active)
            return;
        Status = AutoflowStatus.Stopping;
        Manager.AcceptChanges();
        _ = RunningTask?.CancelAsync();
    }

    public Task DeleteAsync() => Manager.DeleteAsync(this);

    /// <summary>Saves the options after they were changed in place.</summary>
    public Task UpdateAsync() => Manager.SaveAsync(this);

    public Task UpdateAsync(Action<AutoflowOptions> update)
    {
        update(Options);
        return Manager.SaveAsync(this);
    }

    /// <summary>
    /// Drops the lockouts that were unlocked or have ended.
    /// </summary>
    public void ClearRiskRecords()
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var ended = RiskRecords.Where(x => x.IsUnlocked || x.LockoutEndAt <= now).ToList();
        if (ended.Count == 0)
            return;
        foreach (var record in ended)
            RiskRecords.Remove(record);
        Manager.AcceptChanges();
    }

    /// <summary>
    /// Adds the terms that the flow has not got yet (enabled or disabled, in any language), up to
    /// <see cref="MaxSearchTerms"/> enabled terms of the type; returns how many were added.
    /// </summary>
    public Task<int> AddSearchTermsAsync(SearchTermType type, IEnumerable<string> terms, string? language)
        => Manager.AddTermsAsync(this, type, terms, language);

    /// <summary>Disables the enabled terms of the type in the language.</summary>
    public Task DisableTermAsync(SearchTermType type, string? language)
        => DisableTermsAsync([.. SearchTerms.Where(x => x.Type == type && !x.IsDisabled && x.Language == language)]);

    /// <summary>Deletes the disabled terms of the type in the language.</summary>
    public Task DeleteTermAsync(SearchTermType type, string? language)
        => DeleteTermsAsync([.. SearchTerms.Where(x => x.Type == type && x.IsDisabled && x.Language == language)]);

    internal Task DisableTermsAsync(IReadOnlyList<AutoflowSearchTerm> terms) => Manager.DisableTermsAsync(this, terms);

    internal Task DeleteTermsAsync(IReadOnlyList<AutoflowSearchTerm> terms) => Manager.DeleteTermsAsync(this, terms);

    /// <summary>
    /// Adds the search terms that the AI draws from the business description, as they come,
    /// until all came or <see cref="StopSearchTermsGenerate"/>.
    /// </summary>
    public async Task GenerateSearchTermsAsync(IAIService ai, SearchTermType type)
    {
        if (IsSearchTermsGenerating)
            return;
        using var generating = _generating = new CancellationTokenSource();
        IsSearchTermsGenerating = true;
        Manager.AcceptChanges();
        try
        {
            var request = new BusinessExtractRequest
            {
                TopicDescription = BusinessScope.Description,
                Languages = [.. BusinessScope.Languages.Select(x => x.Name)],
                BusinessMode = BusinessScope.BusinessType == BusinessType.B2B ? BusinessMode.B2B : BusinessMode.B2C,
            };
            await foreach (var update in ai.GenerateSearchTermsAsync(request, generating.Token).ConfigureAwait(false))
                await AddSearchTermsAsync(type, [update.Keyword], update.Language).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (generating.IsCancellationRequested)
        {
        }
        finally
        {
            _generating = null;
            IsSearchTermsGenerating = false;
            Manager.AcceptChanges();
        }
    }

    public void StopSearchTermsGenerate() => _generating?.Cancel();
}
