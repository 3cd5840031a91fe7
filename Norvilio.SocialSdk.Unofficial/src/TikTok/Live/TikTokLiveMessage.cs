/*
 * Flattened event handed to consumers of ConnectAsync: the room id and owner name, the sender's
 * identity, counts and avatar, the message type and text, and a send time. RoomId, RoomUserName,
 * MessageType and WhenSent are required, so every object initializer must set them.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live
{
    using Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages;

    internal class TikTokLiveMessage
    {
        public required long RoomId { get; set; }
        public required string RoomUserName { get; set; }
        /// <summary>
        /// The sender fields are optional and keep their defaults, 0 or null, when an event has no
        /// sender.
        /// </summary>
        public long SenderId { get; set; }
        public string? SenderUserName { get; set; }
        public string? SenderNickName { get; set; }
        public int SenderFollowerCount { get; set; }
        public int SenderFollowingCount { get; set; }
        public required TikTokLiveMessageType MessageType { get; set; }
        public string? Message { get; set; }
        public required long WhenSent { get; set; }
        public string? SenderAvatar { get; set; }
    }
}
