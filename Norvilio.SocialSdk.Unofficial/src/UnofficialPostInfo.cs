namespace Norvilio.SocialSdk.Unofficial;

public class UnofficialPostInfo
{
    public required string Id { get; set; }

    public string? Title { get; set; }

    public string? Cover { get; set; }

    public long? LikeCount { get; set; }

    public long? CommentCount { get; set; }

    public long? ViewCount { get; set; }

    /// <summary>
    /// Unix seconds.
    /// </summary>
    public long? CreatedAt { get; set; }
}
