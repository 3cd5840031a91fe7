namespace Norvilio.MatrixFramework.Posting;

/// <summary>
/// How one platform's accounts post.
/// </summary>
public class PlatformPostPublishOptions
{
    public PostPublishMode PublishMode { get; set; }
}
