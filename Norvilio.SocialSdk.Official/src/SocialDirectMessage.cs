namespace Norvilio.SocialSdk.Official;
public class SocialDirectMessage
{
    /// <summary>  
    /// Raw ID of the account owning this message.  
    /// </summary>  
    public string? RawOwnerId { get; set; }

    /// <summary>  
    /// Channel ID of the message, if any.  
    /// </summary>  
    public string? ChannelId { get; set; }

    /// <summary>  
    /// Unique identifier of the message.  
    /// </summary>  
    public required string RawId { get; set; }

    /// <summary>  
    /// Sender of the message.  
    /// </summary>  
    public required SocialiFrom From { get; init; }

    /// <summary>  
    /// Type of conversation.  
    /// </summary>  
    public required SocialChatConversationType Type { get; init; }

    /// <summary>  
    /// ID of the chat/conversation.  
    /// </summary>  
    public required string ChatId { get; set; }

    /// <summary>  
    /// Title of the chat/conversation.  
    /// </summary>  
    public string? Title { get; set; }

    /// <summary>  
    /// Language code of the sender.  
    /// </summary>  
    public string? Language { get; set; }

    /// <summary>  
    /// Text content of the message.  
    /// </summary>  
    public required string Text { get; set; }

    /// <summary>  
    /// Unix timestamp in milliseconds the message was created.  
    /// </summary>  
    public required long CreateAtMs { get; set; }
}
