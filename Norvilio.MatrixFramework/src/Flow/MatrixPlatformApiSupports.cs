using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The user fields a platform shows, which a flow's filters can test.
/// </summary>
[Flags]
public enum AutoflowUserFields
{
    None = 0,
    IsPrivate = 1 << 0,
    IsVerified = 1 << 1,
    IsBusiness = 1 << 2,
    IsSeller = 1 << 3,
    Post = 1 << 4,
    Follower = 1 << 5,
    Following = 1 << 6,
    Friend = 1 << 7,
    Gender = 1 << 8,
    /// <summary>Gender and age told from the avatar (face recognition).</summary>
    GenderFromAvatar = 1 << 9,
    AgeFromAvatar = 1 << 10,
    Region = 1 << 11,
    Language = 1 << 12,
    LastActive = 1 << 13,
    CanMessage = 1 << 14,
    Category = 1 << 15,
    // The names the data views use for the same fields.
    PostCount = Post,
    FollowerCount = Follower,
    FollowingCount = Following,
    FriendCount = Friend,
    LastActiveAt = LastActive,
    FaceAnalysis = GenderFromAvatar,
    Age = AgeFromAvatar,
    AgeRange = AgeFromAvatar,
    Birthday = AgeFromAvatar,
}

/// <summary>
/// Whether the program can do an operation on a platform.
/// </summary>
public enum OperationAccessLevel
{
    None,
    Unsupported = None,
    NotSupported = None,
    Implemented,
}

/// <summary>
/// What a flow can do on a platform: its search, intercept and touch operations, groups, API
/// direct messages, location search and the user fields its filters can test.
/// </summary>
public sealed class MatrixPlatformApiSupports
{
    private readonly HashSet<MatrixOperationType> _operations;

    private MatrixPlatformApiSupports(AutoflowUserFields filterFields, MatrixOperationType[] operations,
        bool supportApiDirectMessage = false, bool supportLocationSearch = false)
    {
        FilterFields = filterFields;
        _operations = [.. operations];
        SupportApiDirectMessage = supportApiDirectMessage;
        SupportLocationSearch = supportLocationSearch;
    }

    public AutoflowUserFields FilterFields { get; }

    public bool SupportGroup => _operations.Contains(MatrixOperationType.GroupSearch);

    public bool SupportApiDirectMessage { get; }

    public bool SupportLocationSearch { get; }

    /// <summary>How the platform's users are looked up: by id, by username, or either.</summary>
    public UserIdentifierType GetUserInfoIdentifierType { get; private init; } = UserIdentifierType.Username;

    public OperationAccessLevel GetOperationSupport(MatrixOperationType operation)
        => _operations.Contains(operation) ? OperationAccessLevel.Implemented : OperationAccessLevel.None;

    public bool IsOperationSupport(MatrixOperationType operation) => _operations.Contains(operation);

    const AutoflowUserFields Counts = AutoflowUserFields.Post | AutoflowUserFields.Follower | AutoflowUserFields.Following;
    const AutoflowUserFields FromAvatar = AutoflowUserFields.GenderFromAvatar | AutoflowUserFields.AgeFromAvatar;
    const AutoflowUserFields Place = AutoflowUserFields.Region | AutoflowUserFields.Language | AutoflowUserFields.LastActive;

    static readonly MatrixOperationType[] Touch =
        [MatrixOperationType.DirectMessage, MatrixOperationType.Follow, MatrixOperationType.PostLike, MatrixOperationType.PostComment];

    static readonly Dictionary<SocialPlatformId, MatrixPlatformApiSupports> Platforms = new()
    {
        // The demo platform has every operation and field, so each screen can be tried on it.
        [SocialPlatformId.Virtual] = new(Enum.GetValues<AutoflowUserFields>().Aggregate((x, y) => x | y),
            [.. Enum.GetValues<MatrixOperationType>().Where(x => x >= MatrixOperationType.GetPosts)], true, true) { GetUserInfoIdentifierType = UserIdentifierType.Any },
        [SocialPlatformId.TikTok] = new(AutoflowUserFields.IsPrivate | AutoflowUserFields.IsVerified | Counts | FromAvatar | Place,
            [MatrixOperationType.UserSearch, MatrixOperationType.PostSearch, MatrixOperationType.GetPosts,
             MatrixOperationType.InterceptFollowerOperation, MatrixOperationType.InterceptFollowingOperation,
             MatrixOperationType.InterceptPostCommentOperation, .. Touch]),
        [SocialPlatformId.Facebook] = new(AutoflowUserFields.IsVerified | AutoflowUserFields.IsBusiness | AutoflowUserFields.Follower
            | AutoflowUserFields.Friend | AutoflowUserFields.Gender | Place,
            [MatrixOperationType.UserSearch, MatrixOperationType.PageSearch, MatrixOperationType.PostSearch, MatrixOperationType.GroupSearch,
             MatrixOperationType.GetPosts, MatrixOperationType.InterceptFriendOperation, MatrixOperationType.InterceptGroupMemberOperation,
             MatrixOperationType.InterceptPostCommentOperation, MatrixOperationType.InterceptPostLikeOperation, .. Touch],
            supportLocationSearch: true) { GetUserInfoIdentifierType = UserIdentifierType.Any },
        [SocialPlatformId.Instagram] = new(AutoflowUserFields.IsPrivate | AutoflowUserFields.IsVerified | AutoflowUserFields.IsBusiness
            | Counts | FromAvatar | Place,
            [MatrixOperationType.UserSearch, MatrixOperationType.TagSearch, MatrixOperationType.GetPosts,
             MatrixOperationType.InterceptFollowerOperation, MatrixOperationType.InterceptFollowingOperation,
             MatrixOperationType.InterceptPostCommentOperation, MatrixOperationType.InterceptPostLikeOperation, .. Touch]),
        [SocialPlatformId.X] = new(AutoflowUserFields.IsPrivate | AutoflowUserFields.IsVerified | Counts | Place,
            [MatrixOperationType.UserSearch, MatrixOperationType.PostSearch, MatrixOperationType.TagSearch, MatrixOperationType.GetPosts,
             MatrixOperationType.InterceptFollowerOperation, MatrixOperationType.InterceptFollowingOperation,
             MatrixOperationType.InterceptPostCommentOperation, MatrixOperationType.InterceptPostLikeOperation, .. Touch],
            supportApiDirectMessage: true),
        [SocialPlatformId.Threads] = new(AutoflowUserFields.IsPrivate | AutoflowUserFields.IsVerified | AutoflowUserFields.Follower | Place,
            [MatrixOperationType.UserSearch, MatrixOperationType.PostSearch, MatrixOperationType.TagSearch, MatrixOperationType.GetPosts,
             MatrixOperationType.InterceptFollowerOperation, MatrixOperationType.InterceptPostCommentOperation, .. Touch]),
    };

    /// <summary>The platform's operations; none for a platform flows don't run on (e.g. a website).</summary>
    public static MatrixPlatformApiSupports GetSupports(SocialPlatformId platformId)
        => Platforms.TryGetValue(platformId, out var supports) ? supports : new(AutoflowUserFields.None, []);
}
