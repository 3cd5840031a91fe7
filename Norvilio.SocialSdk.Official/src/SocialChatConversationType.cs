/*
 * Classifies a chat as private, group or channel, with zero as unknown.
 */
namespace Norvilio.SocialSdk.Official;

public enum SocialChatConversationType : byte
{
    Unknown = 0,
    Private,
    Group,
    Channel,
}
