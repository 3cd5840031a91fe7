using System.Text.Json.Serialization;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Official;

namespace Norvilio.Omni.Services;

/// <summary>
/// An account the user authorized in Omni through a platform's official API.
/// </summary>
public class OmniApiAccount
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("p")]
    public SocialOfficialApiPlatformId Platform { get; set; }

    [JsonPropertyName("r")]
    public required string RawId { get; set; }

    [JsonPropertyName("n")]
    public string? Name { get; set; }

    [JsonPropertyName("a")]
    public string? AvatarUrl { get; set; }

    /// <summary>
    /// Whether the authorization still holds (false once the platform revoked it).
    /// </summary>
    [JsonPropertyName("z")]
    public bool IsAuthorized { get; set; }

    /// <summary>
    /// The last insights read; sent only when the state is asked for.
    /// </summary>
    [JsonPropertyName("s")]
    public SocialUserStats? Insight { get; set; }
}

public class OmniApiBot
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("n")]
    public required string Name { get; set; }

    [JsonPropertyName("p")]
    public string? Prompt { get; set; }
}

public class OmniApiBotCreationRequest
{
    [JsonPropertyName("n")]
    public required string Name { get; set; }

    [JsonPropertyName("p")]
    public string? Prompt { get; set; }
}

public class OmniApiBotUpdateRequest
{
    [JsonPropertyName("i")]
    public long BotId { get; set; }

    [JsonPropertyName("n")]
    public required string Name { get; set; }

    [JsonPropertyName("p")]
    public string? Prompt { get; set; }
}

public class OmniApiChatConversation
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("a")]
    public long AccountId { get; set; }

    [JsonPropertyName("t")]
    public string? Title { get; set; }

    [JsonPropertyName("u")]
    public bool Unread { get; set; }
}

public class OmniApiChatMessage
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("c")]
    public long ConversationId { get; set; }

    [JsonPropertyName("f")]
    public required SocialiFrom From { get; set; }

    [JsonPropertyName("t")]
    public required string Text { get; set; }

    [JsonPropertyName("at")]
    public long CreateAtMs { get; set; }
}

/// <summary>
/// A comment on a post of an authorized account.
/// </summary>
public class OmniApiReply
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("a")]
    public long AccountId { get; set; }

    [JsonPropertyName("p")]
    public long PostId { get; set; }

    [JsonPropertyName("f")]
    public required SocialiFrom From { get; set; }

    [JsonPropertyName("t")]
    public string? Text { get; set; }

    [JsonPropertyName("at")]
    public long CreateAt { get; set; }
}

/// <summary>
/// A comment as the user's inbox keeps it: read or not.
/// </summary>
public class OmniApiComment : OmniApiReply
{
    [JsonPropertyName("r")]
    public bool Readed { get; set; }
}

public class OmniApiCommentReply
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("c")]
    public long CommentId { get; set; }

    [JsonPropertyName("t")]
    public required string Text { get; set; }
}

public class OmniApiPost
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("a")]
    public long AccountId { get; set; }

    [JsonPropertyName("r")]
    public string? RawId { get; set; }

    [JsonPropertyName("ti")]
    public string? Title { get; set; }

    [JsonPropertyName("t")]
    public string? Text { get; set; }

    [JsonPropertyName("s")]
    public OmniTaskStatus Status { get; set; }

    [JsonPropertyName("at")]
    public long CreatedAt { get; set; }

    [JsonPropertyName("st")]
    public SocialPostStats? Stats { get; set; }
}

public class OmniApiPostSchedule
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("at")]
    public long ScheduledAt { get; set; }

    [JsonPropertyName("s")]
    public OmniTaskStatus Status { get; set; }

    [JsonPropertyName("p")]
    public List<long> PostIds { get; set; } = [];
}

public class OmniApiPostContentCreationRequest
{
    [JsonPropertyName("ti")]
    public string? Title { get; set; }

    [JsonPropertyName("t")]
    public string? Text { get; set; }

    [JsonPropertyName("l")]
    public string? Link { get; set; }

    [JsonPropertyName("m")]
    public List<SocialMedia> Medias { get; set; } = [];
}

/// <summary>
/// One content posted to the accounts (or a channel of theirs), now or at <see cref="ScheduledAt"/>.
/// </summary>
public class OmniApiPostPublishRequest : OmniApiPostContentCreationRequest
{
    [JsonPropertyName("a")]
    public List<long> AccountIds { get; set; } = [];

    [JsonPropertyName("c")]
    public string? ChannelId { get; set; }

    /// <summary>
    /// Unix seconds; 0 publishes now.
    /// </summary>
    [JsonPropertyName("sa")]
    public long ScheduledAt { get; set; }
}

public class OmniApiPublishResult
{
    /// <summary>
    /// The posts made, one per account.
    /// </summary>
    [JsonPropertyName("p")]
    public List<OmniApiPost> Posts { get; set; } = [];
}

/// <summary>
/// The counts of one platform's accounts on one day.
/// </summary>
public class OmniApiStats
{
    [JsonPropertyName("p")]
    public SocialOfficialApiPlatformId Platform { get; set; }

    /// <summary>
    /// Unix seconds of the day's start (UTC).
    /// </summary>
    [JsonPropertyName("d")]
    public long Day { get; set; }

    [JsonPropertyName("v")]
    public long Views { get; set; }

    [JsonPropertyName("f")]
    public long Followers { get; set; }

    [JsonPropertyName("c")]
    public long Comments { get; set; }

    [JsonPropertyName("l")]
    public long Likes { get; set; }

    [JsonPropertyName("a")]
    public long Saves { get; set; }

    [JsonPropertyName("s")]
    public long Shares { get; set; }
}

/// <summary>
/// One item of a stream read from a platform: the item, or why one could not be read.
/// </summary>
public class AsyncEnumerableResult<T>
{
    [JsonPropertyName("v")]
    public T? Value { get; set; }

    [JsonPropertyName("e")]
    public string? Error { get; set; }
}
