namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    /// <summary>
    /// The user a live message is from (or to). Only the fields the messages pass on are mapped.
    /// </summary>
    [ProtoContract]
    internal class WebcastUser
    {
        [ProtoMember(1)]
        public long Id { get; set; }
        [ProtoMember(3)]
        public string? Nickname { get; set; }
        [ProtoMember(9)]
        public Image? AvatarThumb { get; set; }
        [ProtoMember(22)]
        public WebcastFollowInfo? FollowInfo { get; set; }
        [ProtoMember(38)]
        public string? UniqueId { get; set; }
        [ProtoMember(46)]
        public string? SecUid { get; set; }
    }

    [ProtoContract]
    internal class WebcastFollowInfo
    {
        [ProtoMember(1)]
        public long FollowingCount { get; set; }
        [ProtoMember(2)]
        public long FollowerCount { get; set; }
    }
}
