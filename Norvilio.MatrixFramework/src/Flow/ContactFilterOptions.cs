using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The contact library's own filter (a query over the contacts, not the flow's filter node):
/// the conditions of the flow filter plus whether a phone, e-mail or region is known. Each set
/// condition is one chip in <see cref="FilterProperties"/>.
/// </summary>
public class ContactFilterOptions
{
    public RangeCondition AIMatchThreshold { get; set; }
    public BooleanCondition HasPhone { get; set; }
    public BooleanCondition HasEmail { get; set; }
    public BooleanCondition HasRegion { get; set; }
    public BooleanCondition IsPrivate { get; set; }
    public BooleanCondition IsVerified { get; set; }
    public BooleanCondition IsBusiness { get; set; }
    public BooleanCondition IsSeller { get; set; }
    public RangeCondition PostCount { get; set; }
    public RangeCondition FollowerCount { get; set; }
    public RangeCondition FollowingCount { get; set; }
    public RangeCondition FriendCount { get; set; }
    public RangeCondition Age { get; set; }
    public GenderCondition Gender { get; set; }
    /// <summary>Active within the last Value days.</summary>
    public MaxValueCondition LastActive { get; set; }

    public List<string> FilterProperties { get; } = [];

    private static readonly (string Name, string Label)[] Labels =
    [
        (nameof(AIMatchThreshold), "匹配度"), (nameof(HasPhone), "电话"), (nameof(HasEmail), "邮箱"), (nameof(HasRegion), "国家区域"),
        (nameof(IsPrivate), "私密"), (nameof(IsVerified), "认证"), (nameof(IsBusiness), "商业"), (nameof(IsSeller), "卖家"),
        (nameof(PostCount), "帖子"), (nameof(FollowerCount), "粉丝"), (nameof(FollowingCount), "关注"), (nameof(FriendCount), "好友"),
        (nameof(Age), "年龄"), (nameof(Gender), "性别"), (nameof(LastActive), "活跃"),
    ];

    public void UpdateFilterProperties()
    {
        FilterProperties.Clear();
        foreach (var (name, label) in Labels)
            if (Describe(name) is { } text)
                FilterProperties.Add($"{label}: {text}");
    }

    public void Reset()
    {
        foreach (var (name, _) in Labels)
            Clear(name);
        FilterProperties.Clear();
    }

    /// <summary>Turns off the condition of a chip.</summary>
    public void RemoveFilterProperty(string property)
    {
        var label = property.Split(':')[0];
        foreach (var (name, l) in Labels.Where(x => x.Label == label))
            Clear(name);
        UpdateFilterProperties();
    }

    private void Clear(string name)
    {
        var property = GetType().GetProperty(name)!;
        property.SetValue(this, Activator.CreateInstance(property.PropertyType));
    }

    private string? Describe(string name) => GetType().GetProperty(name)!.GetValue(this) switch
    {
        BooleanCondition { Mode: not FilterMode.None } b => b.Value ? "是" : "否",
        RangeCondition { Mode: not FilterMode.None } r => r.Value.Max is { } max ? $"{r.Value.Min} ~ {max}" : $"≥ {r.Value.Min}",
        GenderCondition { Mode: not FilterMode.None } g => g.Value == Norvilio.SocialSdk.Gender.Male ? "男" : g.Value == Norvilio.SocialSdk.Gender.Female ? "女" : "未知",
        MaxValueCondition { Mode: not FilterMode.None } m => $"{m.Value} 天内",
        _ => null,
    };

    /// <summary>
    /// Keeps the contacts that meet every set condition (an unknown value does not meet it).
    /// </summary>
    public IQueryable<SocialContact> Apply(IQueryable<SocialContact> query)
    {
        if (AIMatchThreshold.Mode != FilterMode.None)
        {
            var (min, max) = (AIMatchThreshold.Value.Min, AIMatchThreshold.Value.Max ?? int.MaxValue);
            query = query.Where(x => x.FilterScore >= min && x.FilterScore <= max);
        }
        if (HasPhone.Mode != FilterMode.None)
            query = HasPhone.Value ? query.Where(x => x.Phone != null && x.Phone != "") : query.Where(x => x.Phone == null || x.Phone == "");
        if (HasEmail.Mode != FilterMode.None)
            query = HasEmail.Value ? query.Where(x => x.Email != null && x.Email != "") : query.Where(x => x.Email == null || x.Email == "");
        if (HasRegion.Mode != FilterMode.None)
            query = HasRegion.Value ? query.Where(x => x.Region != null && x.Region != "") : query.Where(x => x.Region == null || x.Region == "");
        if (IsPrivate.Mode != FilterMode.None)
            query = query.Where(x => x.IsPrivate == IsPrivate.Value);
        if (IsVerified.Mode != FilterMode.None)
            query = query.Where(x => x.IsVerified == IsVerified.Value);
        if (IsBusiness.Mode != FilterMode.None)
            query = query.Where(x => x.IsBusiness == IsBusiness.Value);
        if (IsSeller.Mode != FilterMode.None)
            query = query.Where(x => x.IsSeller == IsSeller.Value);
        query = Range(query, PostCount, x => x.PostCount);
        query = Range(query, FollowerCount, x => x.FollowerCount);
        query = Range(query, FollowingCount, x => x.FollowingCount);
        query = Range(query, FriendCount, x => x.FriendCount);
        if (Age.Mode != FilterMode.None)
        {
            // Born between (today - max - 1 years, today - min years].
            var today = DateOnly.FromDateTime(DateTime.Today);
            var latest = today.AddYears(-Age.Value.Min);
            var earliest = Age.Value.Max is { } max ? today.AddYears(-max - 1).AddDays(1) : DateOnly.MinValue;
            query = query.Where(x => x.Birthday <= latest && x.Birthday >= earliest);
        }
        if (Gender.Mode != FilterMode.None)
            query = query.Where(x => x.Gender == Gender.Value);
        if (LastActive.Mode != FilterMode.None)
        {
            var since = DateTimeOffset.UtcNow.AddDays(-LastActive.Value).ToUnixTimeSeconds();
            query = query.Where(x => x.LastActiveAt >= since);
        }
        return query;
    }

    private static IQueryable<SocialContact> Range(IQueryable<SocialContact> query, RangeCondition condition,
        System.Linq.Expressions.Expression<Func<SocialContact, int?>> value)
    {
        if (condition.Mode == FilterMode.None)
            return query;
        var min = condition.Value.Min;
        var max = condition.Value.Max ?? int.MaxValue;
        var x = value.Parameters[0];
        var body = System.Linq.Expressions.Expression.AndAlso(
            System.Linq.Expressions.Expression.GreaterThanOrEqual(value.Body, System.Linq.Expressions.Expression.Constant(min, typeof(int?))),
            System.Linq.Expressions.Expression.LessThanOrEqual(value.Body, System.Linq.Expressions.Expression.Constant(max, typeof(int?))));
        return query.Where(System.Linq.Expressions.Expression.Lambda<Func<SocialContact, bool>>(body, x));
    }
}
