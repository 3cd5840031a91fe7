namespace Norvilio.SocialSdk.Unofficial.TikTok.Live
{
    /// <summary>
    /// Which webcast message a live message was made from.
    /// </summary>
    internal enum TikTokLiveMessageType
    {
        Chat,
        EmoteChat,
        Gift,
        Like,
        Member,
        RoomUserSeq,
        Control,
    }
}
