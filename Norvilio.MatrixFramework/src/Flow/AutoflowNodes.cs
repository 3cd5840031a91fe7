namespace Norvilio.MatrixFramework.Flow;

// The steps of a flow and their values. Where the files use several names for one value, the
// first is the canonical name and the others point at it.

/// <summary>
/// The nodes of a flow run (a report keeps the ones it ran).
/// </summary>
[Flags]
public enum AutoflowNodeKind
{
    None = 0,
    ContactSearch = 1,
    FlowTask = ContactSearch,
    Collect = ContactSearch,
    Search = ContactSearch,
    Scan = ContactSearch,
    BusinessFilter = 2,
    Filter = BusinessFilter,
    RuleFilter = BusinessFilter,
    BusinessIntercept = 4,
    InterceptTask = BusinessIntercept,
    Extend = BusinessIntercept,
    Discover = BusinessIntercept,
    Connect = BusinessIntercept,
    ConsumerFilter = 8,
    AiFilter = ConsumerFilter,
    AIFilter = ConsumerFilter,
    Qualify = ConsumerFilter,
    Touch = 16,
    GroupSearch = 32,
    GroupFilter = 64,
    GroupIntercept = 128,
    GroupMember = GroupIntercept,
}

[Flags]
public enum ContactSearchType
{
    None = 0,
    User = 1,
    Page = 2,
    Post = 4,
    Tag = 8,
}

[Flags]
public enum ContactInterceptType
{
    None = 0,
    Follower = 1,
    Following = 2,
    Friend = 4,
    SuggestedUser = 8,
    RecommendUser = SuggestedUser,
    PostLiker = 16,
    PostComment = 32,
    PostCommentator = PostComment,
}

[Flags]
public enum GroupSearchType
{
    None = 0,
    Keyword = 1,
    Group = Keyword,
}

[Flags]
public enum TouchType
{
    None = 0,
    DirectMessage = 1,
    PostComment = 2,
    Follow = 4,
    UserFollow = Follow,
    PostLike = 8,
}

/// <summary>
/// Where a contact or group stands in a filter. All is the "any status" of the screens.
/// </summary>
public enum FilterStatus
{
    None = 0,
    NotYet = None,
    Pending = None,
    Review = 1,
    UnderReview = Review,
    Allow = 2,
    Allowed = Allow,
    Matched = Allow,
    Success = Allow,
    Filtered = Allow,
    Deny = 3,
    Denied = Deny,
    Invalid = Deny,
    Failed = Deny,
    Filtering = 4,
    Evaluating = Filtering,
    All = -1,
}

public enum FilterDeniedReason
{
    None,
    LowMatchScore,
    LowScore = LowMatchScore,
    Similarity = LowMatchScore,
    MarkAsNotTargetGroup,
    /// <summary>A rule of the filter options (region, gender, counts, ...) was not met.</summary>
    RuleMismatch,
}

/// <summary>
/// Whom a contact is to the business: a business contact (B2B customer, B2C peer) or a consumer
/// reached through a peer (B2C).
/// </summary>
public enum TargetRole
{
    Business = 0,
    Peer = Business,
    Consumer = 1,
    ToC = Consumer,
    Customer = Consumer,
}

public enum TargetType
{
    Default,
    User,
    Channel,
}

public enum TouchStatus
{
    None,
    Succeeded,
    Success = Succeeded,
    Failed,
    Skipped,
}

public enum TouchErrorCode
{
    None,
    CannotMessage,
    RateLimited,
    AccountUnavailable,
    Unknown,
}
