/*
 * Holds an image reference decoded with protobuf-net from live messages, and is reused for chat
 * backgrounds, gift images and emotes. Each property reads the protobuf field tag given in its
 * ProtoMember attribute.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;
    using System.Collections.Generic;

    [ProtoContract]
    internal class Image
    {
        /// <summary>
        /// Urls starts as an empty list, so it is never null even when the payload has no tag-1
        /// entries. protobuf-net adds any decoded entries to this list.
        /// </summary>
        [ProtoMember(1)]
        public List<string> Urls { get; set; } = new List<string>();
        [ProtoMember(2)]
        public string? Uri { get; set; }
        [ProtoMember(3)]
        public long Height { get; set; }
        [ProtoMember(4)]
        public long Width { get; set; }
        // 一种十六进制颜色代码
        [ProtoMember(5)]
        public string? AvgColor { get; set; }
        [ProtoMember(6)]
        public int ImageType { get; set; }
        [ProtoMember(7)]
        public string? OpenWebUrl { get; set; }
        /// <summary>
        /// No property maps tag 8, so protobuf-net skips that field when reading.
        /// </summary>
        [ProtoMember(9)]
        public bool IsAnimated { get; set; }
    }
}
