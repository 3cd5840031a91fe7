/*
 * Describes a reply to a post. RawId, RawPostId and From are required at creation, and From cannot
 * change afterwards. The other fields are optional, and CreateAt stays zero when unset.
 */
namespace Norvilio.SocialSdk.Official;

public class SocialReplyInfo
{
    public required string RawId { get; set; }

    public required string RawPostId { get; set; }

    public required SocialiFrom From { get; init; }

    public string? RawPostOwnerId { get; set; }

    public string? RawRepliedTo { get; set; }

    public string? Url { get; set; }

    public string? Text { get; set; }

    /// <summary>  
    /// Unix timestamp the message was created.  
    /// </summary>  
    public long CreateAt { get; set; }
}
