using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.MatrixFramework;

namespace Norvilio.Autorun.Components.Flow;

/// <summary>
/// What a usage grid is narrowed to: accounts, weight levels and a time range (null: any).
/// </summary>
public sealed record AccountUsageFilter(IReadOnlyCollection<Guid>? AccountIds = null, IReadOnlyCollection<MatrixAccountWeightLevel>? Weights = null,
    DateTimeOffset? StartTime = null, DateTimeOffset? CloseTime = null);

public static class AccountUsageGridExtensions
{
    public sealed class FilterBuilder<TItem>(GridItemsProviderRequest<TItem> request)
    {
        public GridItemsProviderRequest<TItem> Request => request;

        /// <summary>
        /// The filters the grid's columns set; the usage grids have no filter columns, so the
        /// filter is open (every account, all the time).
        /// </summary>
        public Task<AccountUsageFilter> ApplyColumnFiltersAsync(FluentDataGrid<TItem>? grid) => Task.FromResult(new AccountUsageFilter());
    }

    public static FilterBuilder<TItem> ApplyFiltersAsync<TItem>(this GridItemsProviderRequest<TItem> request) => new(request);

    /// <summary>
    /// Makes the rows of every source item, sorts them by the grid's sort and returns the page
    /// asked for with the total.
    /// </summary>
    public static async Task<(List<TItem> Items, int TotalItemCount)> GetPageAsync<TSource, TItem>(this IReadOnlyList<TSource> source,
        GridItemsProviderRequest<TItem> request, Func<TSource, Task<TItem>> selector)
    {
        var rows = new List<TItem>(source.Count);
        foreach (var item in source)
            rows.Add(await selector(item).ConfigureAwait(false));
        var query = request.GetSortByProperties().Count > 0 ? request.ApplySorting(rows.AsQueryable()) : rows.AsQueryable();
        var page = query.Skip(request.StartIndex);
        if (request.Count is { } count)
            page = page.Take(count);
        return (page.ToList(), rows.Count);
    }
}
