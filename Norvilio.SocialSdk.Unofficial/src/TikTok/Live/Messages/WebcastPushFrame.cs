namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    /// <summary>
    /// Field 5 is not mapped. Payload stays raw bytes, so any decompression that PayloadEncoding
    /// calls for happens outside this type.
    /// </summary>
    [ProtoContract]
    internal class WebcastPushFrame
    {
        /// <summary>
        /// 唯一标识符（%u）
        /// </summary>
        [ProtoMember(1)]
        public ulong SeqId { get; set; }
        /// <summary>
        /// 日志ID（%u）
        /// </summary>
        [ProtoMember(2)]
        public ulong LogId { get; set; }
        /// <summary>
        /// 服务ID（%u）
        /// </summary>
        [ProtoMember(3)]
        public ulong Service { get; set; }
        /// <summary>
        /// 方法ID（%u）
        /// </summary>
        [ProtoMember(4)]
        public ulong Method { get; set; }

        /// <summary>
        /// gzip
        /// </summary>
        [ProtoMember(6)]
        public string PayloadEncoding { get; set; }

        /// <summary>
        /// pb
        /// </summary>
        [ProtoMember(7)]
        public string PayloadType { get; set; }
        /// <summary>
        /// 有效负载（字节）
        /// </summary>
        [ProtoMember(8)]
        public byte[] Payload { get; set; }
    }
}
