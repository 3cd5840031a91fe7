using System.Linq.Expressions;
using Norvilio.MatrixFramework.Flow.Stores;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// A group of a flow with where it stands in the group filter (the rows of the group library).
/// </summary>
public class SocialGroup : SocialTarget
{
    public string? Bio { get; set; }
    public int? MemberCount { get; set; }
    public FilterStatus FilterStatus { get; set; }
    public int? FilterScore { get; set; }
    public FilterDeniedReason FilterDeniedReason { get; set; }
    public long FilteredAt { get; set; }
    public long CreatedAt { get; set; }
    public long UpdatedAt { get; set; }

    public SocialGroupFilterState States => new(FilterStatus, FilterScore, FilterDeniedReason, FilteredAt);

    public void SetFilterState(SocialGroupFilterState state)
        => (FilterStatus, FilterScore, FilterDeniedReason, FilteredAt) = (state.FilterStatus, state.FilterScore, state.FilterDeniedReason, state.FilteredAt);

    public static readonly Expression<Func<GroupFilterStateEntity, SocialGroup>> SelectExpression = x => new SocialGroup
    {
        Id = x.GroupId, Name = x.Name, Username = x.Username, AvatarUrl = x.AvatarUrl, Bio = x.Bio, MemberCount = x.MemberCount,
        FilterStatus = x.FilterStatus, FilterScore = x.FilterScore, FilterDeniedReason = x.DeniedReason, FilteredAt = x.FilteredAt,
        CreatedAt = x.CreatedAt, UpdatedAt = x.UpdatedAt,
    };
}

/// <summary>Where a group stands in the group filter.</summary>
public readonly record struct SocialGroupFilterState(FilterStatus FilterStatus, int? FilterScore, FilterDeniedReason FilterDeniedReason, long FilteredAt)
{
    public SocialGroupFilterState With(FilterStatus filterStatus, long filteredAt) => this with { FilterStatus = filterStatus, FilteredAt = filteredAt };
}
