namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    /// <summary>
    /// What a control message tells about the live stream.
    /// </summary>
    internal enum ControlAction
    {
        Unknown = 0,
        Paused = 1,
        Unpaused = 2,
        StreamEnded = 3,
        StreamSuspended = 4,
    }
}
