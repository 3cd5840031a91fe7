namespace Norvilio.MatrixFramework.Flow.Stores;

// The target's profile as it was at the event, for the node logs' columns.
public partial class AutoflowEventLog
{
    public string? Bio { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public int? PostCount { get; set; }
    public int? FollowerCount { get; set; }
    public int? FollowingCount { get; set; }
    public int? FriendCount { get; set; }
    public int? MemberCount { get; set; }
    public bool? IsPrivate { get; set; }
    public bool? IsBusiness { get; set; }
    public bool? IsVerified { get; set; }
    public bool? IsSeller { get; set; }
    public long? LastActiveAt { get; set; }
    /// <summary>When the post a comment went to was published (Unix seconds).</summary>
    public long? PublishAt { get; set; }

    public void SetProfile(SocialContactEntity contact)
    {
        (Bio, Phone, Email, LastActiveAt) = (contact.Bio, contact.Phone, contact.Email, contact.LastActiveAt);
        (PostCount, FollowerCount, FollowingCount, FriendCount) = (contact.PostCount, contact.FollowerCount, contact.FollowingCount, contact.FriendCount);
        (IsPrivate, IsBusiness, IsVerified, IsSeller) = (contact.IsPrivate, contact.IsBusiness, contact.IsVerified, contact.IsSeller);
    }
}
