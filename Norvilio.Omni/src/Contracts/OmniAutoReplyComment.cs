using System.Text.Json.Serialization;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 评论自动回复事件
///     由于信息订阅控制权不在三方而是取决于官方，对于已订阅但这暂时没有被激活的渠道只能由平台来处理规则
///     在 Norvilio 处理完规则产生回复后，由 <see cref="OmniAutoReplyComment"/> 关联到待发送队列下一次与官方
///     同步时立即发送。
///     目前已知有：TikTok
/// </summary>
public class OmniAutoReplyComment
{
    /// <summary>
    /// 通知序列，0 被保留默认值
    /// </summary>
    [JsonPropertyName("i")]
    public required long Id { get; set; }

    /// <summary>
    /// 已发送的评论文档 Id
    /// </summary>
    [JsonPropertyName("c")]
    public long CommentId { get; set; }

    /// <summary>
    /// 三方数据创建时间
    /// </summary>
    [JsonPropertyName("t")]
    public required long CreateAt { get; init; }
}
