namespace Norvilio.SocialSdk.Unofficial.TikTok;

/// <summary>
/// A post of a TikTok web list or search reply, with its author.
/// </summary>
internal class PostListItemDto
{
    public string? id { get; set; }

    public string? desc { get; set; }

    /// <summary>
    /// Unix seconds.
    /// </summary>
    public long? createTime { get; set; }

    public UserDto? author { get; set; }

    public UserStatsDto? authorStats { get; set; }

    public PostStatsDto? stats { get; set; }

    public PostVideoDto? video { get; set; }
}

/// <summary>
/// The post data of a user search reply's item lists.
/// </summary>
internal class SearchPostItemDataDto : PostListItemDto;

internal class UserDto
{
    public string? Id { get; set; }

    public string? SecUid { get; set; }

    public string? UniqueId { get; set; }

    public string? NickName { get; set; }

    public string? AvatarThumb { get; set; }

    public string? Signature { get; set; }

    public bool? PrivateAccount { get; set; }

    public bool? Verified { get; set; }

    public bool? TtSeller { get; set; }
}

internal class UserStatsDto
{
    public int? HeartCount { get; set; }

    public int? VideoCount { get; set; }

    public int? FriendCount { get; set; }

    public int? FollowingCount { get; set; }

    public int? FollowerCount { get; set; }
}

internal class PostStatsDto
{
    public long? DiggCount { get; set; }

    public long? CommentCount { get; set; }

    public long? PlayCount { get; set; }
}

internal class PostVideoDto
{
    public string? cover { get; set; }

    public string? dynamicCover { get; set; }
}
