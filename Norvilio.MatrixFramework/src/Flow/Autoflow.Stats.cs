using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow.Stores;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The stats of the flow's searches, filters and intercepts, worked out from its node events and
/// the contacts' filter states. A hit "converts" when its contact passed the filter of its role.
/// </summary>
public partial class Autoflow
{
    private TargetRole CustomerRole => BusinessScope.BusinessType == BusinessType.B2C ? TargetRole.Consumer : TargetRole.Business;

    private static List<T> Sort<T>(List<T> items, Func<IQueryable<T>, IQueryable<T>>? sort, Func<T, double> defaultOrder)
        => sort == null ? [.. items.OrderByDescending(defaultOrder)] : [.. sort(items.AsQueryable())];

    private async Task<(List<AutoflowEventLog> Events, Dictionary<long, FilterStatus> Business, Dictionary<long, FilterStatus> Consumer)> LoadEventsAsync(
        AutoflowNodeKind node, CancellationToken cancellationToken)
    {
        await using var db = CreateEventDbContext();
        var events = await db.EventLogs.AsNoTracking().Where(x => x.NodeKind == node).ToListAsync(cancellationToken);
        var business = await db.BusinessFilterStates.AsNoTracking().ToDictionaryAsync(x => x.ContactId, x => x.FilterStatus, cancellationToken);
        var consumer = await db.ConsumerFilterStates.AsNoTracking().ToDictionaryAsync(x => x.ContactId, x => x.FilterStatus, cancellationToken);
        return (events, business, consumer);
    }

    private static (int Total, int Allow, int Deny) Convert(IEnumerable<AutoflowEventLog> events, Dictionary<long, FilterStatus> business, Dictionary<long, FilterStatus> consumer)
    {
        var list = events.ToList();
        FilterStatus Status(AutoflowEventLog x) => (x.TargetRole == TargetRole.Consumer ? consumer : business).GetValueOrDefault(x.TargetId);
        return (list.Count, list.Count(x => Status(x) == FilterStatus.Allow), list.Count(x => Status(x) == FilterStatus.Deny));
    }

    public async Task<List<AutoflowSearchTermConversionRate>> GetSearchTermConversionRateStatsAsync(
        Func<IQueryable<AutoflowSearchTermConversionRate>, IQueryable<AutoflowSearchTermConversionRate>>? sort = null, CancellationToken cancellationToken = default)
    {
        var (events, business, consumer) = await LoadEventsAsync(AutoflowNodeKind.ContactSearch, cancellationToken);
        var byTerm = events.ToLookup(x => x.Keyword);
        return Sort([.. SearchTerms.Where(x => byTerm.Contains(x.Term)).Select(term =>
        {
            var (total, allow, deny) = Convert(byTerm[term.Term], business, consumer);
            return new AutoflowSearchTermConversionRate { SearchTerm = term, Total = total, Allow = allow, Deny = deny };
        })], sort, x => x.ConversionRate);
    }

    public async Task<List<AutoflowSearchOperationConversionRate>> GetSearchOperationStatsAsync(
        Func<IQueryable<AutoflowSearchOperationConversionRate>, IQueryable<AutoflowSearchOperationConversionRate>>? sort = null, CancellationToken cancellationToken = default)
    {
        var (events, business, consumer) = await LoadEventsAsync(AutoflowNodeKind.ContactSearch, cancellationToken);
        return Sort([.. events.GroupBy(x => x.OperationType).Select(g =>
        {
            var (total, allow, deny) = Convert(g, business, consumer);
            return new AutoflowSearchOperationConversionRate { OperationType = g.Key, Total = total, Allow = allow, Deny = deny };
        })], sort, x => x.ConversionRate);
    }

    public async Task<List<AutoflowInterceptOperationConversionRate>> GetInterceptOperationStatsAsync(
        Func<IQueryable<AutoflowInterceptOperationConversionRate>, IQueryable<AutoflowInterceptOperationConversionRate>>? sort = null, CancellationToken cancellationToken = default)
    {
        var (events, business, consumer) = await LoadEventsAsync(AutoflowNodeKind.BusinessIntercept, cancellationToken);
        return Sort([.. events.GroupBy(x => x.OperationType).Select(g =>
        {
            var (total, allow, deny) = Convert(g, business, consumer);
            return new AutoflowInterceptOperationConversionRate { OperationType = g.Key, Total = total, Allow = allow, Deny = deny };
        })], sort, x => x.ConversionRate);
    }

    /// <summary>The search hits by the language of their term.</summary>
    public async Task<List<AutoflowSearchCountStatItem>> GetSearchLanguageStatsAsync(
        Func<IQueryable<AutoflowSearchCountStatItem>, IQueryable<AutoflowSearchCountStatItem>>? sort = null, CancellationToken cancellationToken = default)
    {
        var (events, _, _) = await LoadEventsAsync(AutoflowNodeKind.ContactSearch, cancellationToken);
        var languages = SearchTerms.GroupBy(x => x.Term).ToDictionary(x => x.Key, x => x.First().Language);
        return Sort(CountSearches(events, x => x.Keyword is { } term ? languages.GetValueOrDefault(term) : null), sort, x => x.Total);
    }

    /// <summary>The search hits by the region of the contact found.</summary>
    public async Task<List<AutoflowSearchCountStatItem>> GetSearchCountryStatsAsync(
        Func<IQueryable<AutoflowSearchCountStatItem>, IQueryable<AutoflowSearchCountStatItem>>? sort = null, CancellationToken cancellationToken = default)
    {
        var (events, _, _) = await LoadEventsAsync(AutoflowNodeKind.ContactSearch, cancellationToken);
        await using var db = CreateEventDbContext();
        var regions = await db.Contacts.AsNoTracking().Where(x => x.Region != null).ToDictionaryAsync(x => x.Id, x => x.Region, cancellationToken);
        return Sort(CountSearches(events, x => regions.GetValueOrDefault(x.TargetId)), sort, x => x.Total);
    }

    private static List<AutoflowSearchCountStatItem> CountSearches(List<AutoflowEventLog> events, Func<AutoflowEventLog, string?> key)
        => [.. events.GroupBy(x => key(x) ?? "-").Select(g => new AutoflowSearchCountStatItem
        {
            Key = g.Key,
            Total = g.Count(),
            UserSearchCount = g.Count(x => x.OperationType == MatrixOperationType.UserSearch),
            PostSearchCount = g.Count(x => x.OperationType == MatrixOperationType.PostSearch),
            TagSearchCount = g.Count(x => x.OperationType == MatrixOperationType.TagSearch),
            PageSearchCount = g.Count(x => x.OperationType == MatrixOperationType.PageSearch),
            GroupSearchCount = g.Count(x => x.OperationType == MatrixOperationType.GroupSearch),
        })];

    public async Task<List<AutoflowFilterDeniedReasonStatItem>> GetFilterDeniedReasonStatsAsync(TargetRole role,
        Func<IQueryable<AutoflowFilterDeniedReasonStatItem>, IQueryable<AutoflowFilterDeniedReasonStatItem>>? sort = null, CancellationToken cancellationToken = default)
    {
        await using var db = CreateEventDbContext();
        IQueryable<ContactFilterStateEntity> states = role == TargetRole.Consumer ? db.ConsumerFilterStates : db.BusinessFilterStates;
        var items = await states.Where(x => x.FilterStatus == FilterStatus.Deny).GroupBy(x => x.FilterDeniedReason)
            .Select(g => new AutoflowFilterDeniedReasonStatItem { Reason = g.Key, Count = g.Count() }).ToListAsync(cancellationToken);
        return Sort(items, sort, x => x.Count);
    }

    /// <summary>
    /// The contacts the AI scored, by band: 1 is 85–100, 2 is 70–84, 3 is 45–69, 4 is 20–44, 5 is
    /// below 20.
    /// </summary>
    public async Task<List<AutoflowFilterMatchScoreStatItem>> GetFilterScoreStatsAsync(CancellationToken cancellationToken = default)
    {
        await using var db = CreateEventDbContext();
        var scores = await db.BusinessFilterStates.Where(x => x.FilterScore != null).Select(x => x.FilterScore!.Value).ToListAsync(cancellationToken);
        static int Band(int score) => score >= 85 ? 1 : score >= 70 ? 2 : score >= 45 ? 3 : score >= 20 ? 4 : 5;
        return [.. Enumerable.Range(1, 5).Select(band => new AutoflowFilterMatchScoreStatItem { Range = band, Count = scores.Count(x => Band(x) == band) })];
    }

    /// <summary>The contacts intercepted from each source (a page of them), with how many passed the filter.</summary>
    public async Task<List<AutoflowInterceptSourceConversionRate>> GetInterceptSourceConversionRateStatsAsync(ConversionRateStatOrderBy orderBy,
        bool descending, int skip, int take, CancellationToken cancellationToken = default)
    {
        var (events, business, consumer) = await LoadEventsAsync(AutoflowNodeKind.BusinessIntercept, cancellationToken);
        await using var db = CreateEventDbContext();
        var sourceIds = events.Where(x => x.SourceId != null).Select(x => x.SourceId!.Value).Distinct().ToList();
        var sources = await db.Contacts.AsNoTracking().Where(x => sourceIds.Contains(x.Id)).ToDictionaryAsync(x => x.Id, cancellationToken);
        var items = events.Where(x => x.SourceId != null).GroupBy(x => x.SourceId!.Value).Select(g =>
        {
            var (total, allow, deny) = Convert(g, business, consumer);
            var source = sources.GetValueOrDefault(g.Key);
            return new AutoflowInterceptSourceConversionRate
            {
                Source = new SocialTarget { Id = g.Key, Name = source?.Name ?? g.First().SourceName, Username = source?.Username ?? g.First().SourceUsername, AvatarUrl = source?.AvatarUrl },
                Total = total, Allow = allow, Deny = deny,
            };
        });
        Func<AutoflowInterceptSourceConversionRate, double> key = orderBy switch
        {
            ConversionRateStatOrderBy.Total => x => x.Total,
            ConversionRateStatOrderBy.Allow => x => x.Allow,
            ConversionRateStatOrderBy.Deny => x => x.Deny,
            _ => x => x.ConversionRate,
        };
        return [.. (descending ? items.OrderByDescending(key) : items.OrderBy(key)).Skip(skip).Take(take)];
    }

    /// <summary>
    /// No more intercepts from the contact: it is denied as not of the target group.
    /// </summary>
    public async Task DisableInterceptSourceAsync(long contactId)
    {
        await using (var db = CreateEventDbContext())
            await db.BusinessFilterStates.Where(x => x.ContactId == contactId).ExecuteUpdateAsync(x => x
                .SetProperty(s => s.FilterStatus, FilterStatus.Deny).SetProperty(s => s.FilterDeniedReason, FilterDeniedReason.MarkAsNotTargetGroup)
                .SetProperty(s => s.FilteredAt, DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
        await Counter.RefreshAsync(this);
    }

    /// <summary>The customers (consumers in B2C, the business contacts in B2B) by region.</summary>
    public async Task<List<AutoflowRegionStatItem>> CountGroupRegion()
    {
        await using var db = CreateEventDbContext();
        IQueryable<ContactFilterStateEntity> states = CustomerRole == TargetRole.Consumer ? db.ConsumerFilterStates : db.BusinessFilterStates;
        return await states.Where(x => x.Contact.Region != null).GroupBy(x => x.Contact.Region!)
            .Select(g => new AutoflowRegionStatItem(g.Key, g.Count())).ToListAsync();
    }
}

public enum ConversionRateStatOrderBy
{
    ConversionRate,
    Total,
    Allow,
    Deny,
}

/// <summary>Hits of one kind and how many of their contacts passed or failed the filter.</summary>
public abstract class AutoflowConversionRate
{
    public int Total { get; set; }
    public int Allow { get; set; }
    public int Deny { get; set; }
    public double ConversionRate => Total == 0 ? 0 : (double)Allow / Total;
}

public class AutoflowSearchTermConversionRate : AutoflowConversionRate
{
    public AutoflowSearchTerm SearchTerm { get; set; } = null!;
}

public class AutoflowSearchOperationConversionRate : AutoflowConversionRate
{
    public MatrixOperationType OperationType { get; set; }
}

public class AutoflowInterceptOperationConversionRate : AutoflowConversionRate
{
    public MatrixOperationType OperationType { get; set; }
}

public class AutoflowInterceptSourceConversionRate : AutoflowConversionRate
{
    public ISocialTarget Source { get; set; } = null!;
}

public class AutoflowSearchCountStatItem
{
    public string Key { get; set; } = "";
    public int Total { get; set; }
    public int UserSearchCount { get; set; }
    public int PostSearchCount { get; set; }
    public int TagSearchCount { get; set; }
    public int PageSearchCount { get; set; }
    public int GroupSearchCount { get; set; }
}

public class AutoflowFilterDeniedReasonStatItem
{
    public FilterDeniedReason Reason { get; set; }
    public int Count { get; set; }
}

public class AutoflowFilterMatchScoreStatItem
{
    public int Range { get; set; }
    public int Count { get; set; }
}

public record AutoflowRegionStatItem(string Region, int Count);
