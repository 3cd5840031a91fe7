/*
 * A decoded gift event: gift id, counts of fan tickets, group, repeats and combos, two user
 * records under tags 7 and 8, repeat-end and grouping values, room totals, display options, an
 * order id and a tracking switch. Each property reads its ProtoMember tag, and unmapped tags
 * between them are skipped.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;
    using System.ComponentModel;

    [ProtoContract]
    internal class WebcastGiftMessage
    {
        [ProtoMember(2)]
        public long GiftId { get; set; }
        [ProtoMember(3)]
        public long FanTicketCount { get; set; }
        [ProtoMember(4)]
        public long GroupCount { get; set; }
        /// <summary>
        /// 同批次连击次数
        /// <para>
        /// 可用于判断连击礼物是否依然处于连击中
        /// </para>
        /// </summary>
        [ProtoMember(5)]
        public long RepeatCount { get; set; }
        // 连击数
        [ProtoMember(6)]
        public long ComboCount { get; set; }
        [ProtoMember(7)]
        public WebcastUser User { get; set; }
        [ProtoMember(8)]
        public WebcastUser ToUser { get; set; }
        /// <summary>
        /// RepeatEnd is an int, separate from the long RepeatCount and ComboCount, so the three
        /// values come from their own tags and can differ.
        /// </summary>
        [ProtoMember(9)]
        public int RepeatEnd { get; set; }
        [ProtoMember(11)]
        public long GroupId { get; set; }
        //任务礼物数量
        [ProtoMember(12)]
        public long IncomeTaskGifts { get; set; }
        [ProtoMember(13)]
        public long RoomFanTicketCount { get; set; }
        [ProtoMember(17)]
        public long SendType { get; set; }
        [ProtoMember(20)]
        public long BannedDisplayEffects { get; set; }
        [ProtoMember(22)]
        public string MonitorExtra { get; set; }
        [ProtoMember(24)]
        public long ColorId { get; set; }
        [ProtoMember(25)]
        public bool IsFirstSent { get; set; }

        /// <summary>
        /// DefaultValue("") makes protobuf-net treat an empty OrderId as the default, so an empty
        /// id is not written when the message is serialized. OrderId itself has no initializer, so
        /// it is null when tag 28 is missing.
        /// </summary>
        [DefaultValue("")]
        [ProtoMember(28)]
        public string OrderId { get; set; }

        [ProtoMember(36)]
        public bool DisableGiftTracking { get; set; }

    }
}
