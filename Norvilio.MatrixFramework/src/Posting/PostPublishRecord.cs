using Norvilio.SocialSdk.Automation;

namespace Norvilio.MatrixFramework.Posting;

/// <summary>
/// One account's attempt to post, kept in the posting database.
/// </summary>
public class PostPublishRecord
{
    public long Id { get; set; }

    public Guid AccountId { get; set; }

    public long BusinessScopeId { get; set; }

    public PostPublishMode PublishMode { get; set; }

    public string TextContent { get; set; } = string.Empty;

    public bool Success { get; set; }

    public SimulateErrorCode ErrorCode { get; set; }

    public string? ErrorMessage { get; set; }

    /// <summary>Unix seconds.</summary>
    public long CreatedAt { get; set; }

    /// <summary>The scheduled post that made it; 0 when published by hand.</summary>
    public long ScheduleTaskId { get; set; }
}
