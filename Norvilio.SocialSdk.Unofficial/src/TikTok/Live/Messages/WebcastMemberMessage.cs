/*
 * A decoded room membership event: the affected user, the member count, an operator user, admin
 * and top-user flags, rank data, how and why the user entered, an action code with its text,
 * timings, a share type and a kick source. Unmapped tags, such as 13 and 15 to 18, are skipped
 * during decoding.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;


    [ProtoContract]
    internal class WebcastMemberMessage
    {
        [ProtoMember(2)]
        public WebcastUser User { get; set; }
        [ProtoMember(3)]
        public long MemberCount { get; set; }
        /// <summary>
        /// Operator is a second user record under tag 4, kept apart from User under tag 2.
        /// </summary>
        [ProtoMember(4)]
        public WebcastUser Operator { get; set; }
        [ProtoMember(5)]
        public bool IsSetToAdmin { get; set; }
        [ProtoMember(6)]
        public bool IsTopUser { get; set; }
        [ProtoMember(7)]
        public long RankScore { get; set; }
        [ProtoMember(8)]
        public long TopUserNo { get; set; }
        [ProtoMember(9)]
        public long EnterType { get; set; }

        /// <summary>
        /// 已知状态码：1 进入直播间 2 离开直播间 其他
        /// </summary>
        [ProtoMember(10)]
        public long Action { get; set; }

        /// <summary>
        /// Android 发送空字符串，iOS 发送实际操作文本
        /// <br> 例如：“xxx离开了直播间” </br>
        /// </summary>
        [ProtoMember(11)]
        public string ActionDescription { get; set; } = string.Empty;

        /// <summary>
        /// UserId is a separate tag-12 value alongside the User record, so either can be read
        /// without the other.
        /// </summary>
        [ProtoMember(12)]
        public long UserId { get; set; }
        /// <summary>
        /// Android 通常 "" iOS 是 "PopStrConfig"
        /// </summary>
        [ProtoMember(14)]
        public string PopStr { get; set; } = string.Empty;

        /// <summary>
        /// ClientEnterSource, ClientLiveReason and UserShareType stay null when their tags are
        /// absent. ActionDescription and PopStr instead start as empty strings and so are never
        /// null unless a payload sets them.
        /// </summary>
        [ProtoMember(19)]
        public string? ClientEnterSource { get; set; }

        [ProtoMember(21)]
        public string? ClientLiveReason { get; set; }

        [ProtoMember(22)]
        public long ActionDuration { get; set; }

        [ProtoMember(23)]
        public string? UserShareType { get; set; }

        [ProtoMember(26)]
        public int KickSource { get; set; }

        /// <summary>
        /// AllowPreviewTime is a plain long under tag 27, and its unit is not fixed anywhere in
        /// this type.
        /// </summary>
        [ProtoMember(27)]
        public long AllowPreviewTime { get; set; }
    }
}
