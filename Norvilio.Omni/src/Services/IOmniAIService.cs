using Norvilio.AI;

namespace Norvilio.Omni.Services;

/// <summary>
/// AI 处理服务
/// </summary>
public interface IOmniAIService
{
    /// <summary>
    /// 消息翻译
    /// </summary>
    /// <param name="request">消息内容</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>翻译流</returns>
    IAsyncEnumerable<AIChatCompletionUpdate> TranslateStreamingAsync(TranslateRequest request, CancellationToken cancellationToken = default);
}
