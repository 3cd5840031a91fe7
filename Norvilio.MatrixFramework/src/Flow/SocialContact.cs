using System.Linq.Expressions;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// A user, page or group as the screens show it.
/// </summary>
public class SocialTarget : UnofficialUserIdentifier, ISocialTarget
{
    public string? Name { get; set; }

    public string? AvatarUrl { get; set; }
}

/// <summary>
/// A contact of a flow with where it stands in one filter (the rows of the contact library).
/// </summary>
public class SocialContact : SocialTarget
{
    public FilterStatus FilterStatus { get; set; }
    public FilterDeniedReason FilterDeniedReason { get; set; }
    public int? FilterScore { get; set; }
    public long FilteredAt { get; set; }
    public int TouchExecuteCount { get; set; }
    public int InterceptExecuteCount { get; set; }
    public bool? CanMessage { get; set; }
    public string? Region { get; set; }
    public string? Language { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Bio { get; set; }
    public string? Category { get; set; }
    public Gender? Gender { get; set; }
    public DateOnly? Birthday { get; set; }
    public long? LastActiveAt { get; set; }
    public int? PostCount { get; set; }
    public int? FollowerCount { get; set; }
    public int? FollowingCount { get; set; }
    public int? FriendCount { get; set; }
    public bool? IsPrivate { get; set; }
    public bool? IsBusiness { get; set; }
    public bool? IsVerified { get; set; }
    public bool? IsSeller { get; set; }
    public long CreatedAt { get; set; }
    public long UpdatedAt { get; set; }

    public static readonly Expression<Func<BusinessFilterStateEntity, SocialContact>> BusinessSelectorExpression = x => new SocialContact
    {
        Id = x.ContactId, Name = x.Contact.Name, Username = x.Contact.Username, AvatarUrl = x.Contact.AvatarUrl,
        FilterStatus = x.FilterStatus, FilterDeniedReason = x.FilterDeniedReason, FilterScore = x.FilterScore, FilteredAt = x.FilteredAt,
        TouchExecuteCount = x.TouchExecuteCount, InterceptExecuteCount = x.InterceptExecuteCount, CanMessage = x.Contact.CanMessage,
        Region = x.Contact.Region, Language = x.Contact.Language, Phone = x.Contact.Phone, Email = x.Contact.Email, Bio = x.Contact.Bio,
        Category = x.Contact.Category, Gender = x.Contact.Gender, Birthday = x.Contact.Birthday, LastActiveAt = x.Contact.LastActiveAt,
        PostCount = x.Contact.PostCount, FollowerCount = x.Contact.FollowerCount, FollowingCount = x.Contact.FollowingCount,
        FriendCount = x.Contact.FriendCount, IsPrivate = x.Contact.IsPrivate, IsBusiness = x.Contact.IsBusiness,
        IsVerified = x.Contact.IsVerified, IsSeller = x.Contact.IsSeller, CreatedAt = x.CreatedAt, UpdatedAt = x.Contact.UpdatedAt,
    };

    public static readonly Expression<Func<ConsumerFilterStateEntity, SocialContact>> ConsumerSelectorExpression = x => new SocialContact
    {
        Id = x.ContactId, Name = x.Contact.Name, Username = x.Contact.Username, AvatarUrl = x.Contact.AvatarUrl,
        FilterStatus = x.FilterStatus, FilterDeniedReason = x.FilterDeniedReason, FilterScore = x.FilterScore, FilteredAt = x.FilteredAt,
        TouchExecuteCount = x.TouchExecuteCount, InterceptExecuteCount = x.InterceptExecuteCount, CanMessage = x.Contact.CanMessage,
        Region = x.Contact.Region, Language = x.Contact.Language, Phone = x.Contact.Phone, Email = x.Contact.Email, Bio = x.Contact.Bio,
        Category = x.Contact.Category, Gender = x.Contact.Gender, Birthday = x.Contact.Birthday, LastActiveAt = x.Contact.LastActiveAt,
        PostCount = x.Contact.PostCount, FollowerCount = x.Contact.FollowerCount, FollowingCount = x.Contact.FollowingCount,
        FriendCount = x.Contact.FriendCount, IsPrivate = x.Contact.IsPrivate, IsBusiness = x.Contact.IsBusiness,
        IsVerified = x.Contact.IsVerified, IsSeller = x.Contact.IsSeller, CreatedAt = x.CreatedAt, UpdatedAt = x.Contact.UpdatedAt,
    };
}

public enum AutoflowCustomTaskType
{
    User,
    Users = User,
    Customer,
    Customers = Customer,
    Group,
    Groups = Group,
}

public enum AutoflowCustomTaskStatus
{
    Pending,
    Completed,
    /// <summary>A target of a custom task that was not found on the platform.</summary>
    Failed,
}
