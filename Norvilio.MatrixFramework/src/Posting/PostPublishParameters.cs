using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Posting;

/// <summary>
/// A publish of a business: the accounts, each platform's mode and the text source. Kept with a
/// scheduled post as JSON.
/// </summary>
public class PostPublishParameters
{
    public HashSet<Guid> Accounts { get; set; } = [];

    public Dictionary<SocialPlatformId, PlatformPostPublishOptions> Options { get; set; } = [];

    public bool UseFileNameForText { get; set; }

    /// <summary>Instagram only.</summary>
    public bool DisableComment { get; set; }

    public PlatformPostPublishOptions? GetOptions(SocialPlatformId platformId) => Options.GetValueOrDefault(platformId);

    /// <summary>
    /// The mode of a platform's accounts; the virtual platform has no options and posts whatever
    /// the business has.
    /// </summary>
    public PostPublishMode GetMode(SocialPlatformId platformId)
        => GetOptions(platformId)?.PublishMode ?? (platformId == SocialPlatformId.Virtual ? PostPublishMode.RandomLocalMedia : PostPublishMode.None);

    public string ToDisplayText()
    {
        var modes = Options.Where(x => x.Value.PublishMode != PostPublishMode.None)
            .Select(x => $"{SocialPlatform.GetPlatform(x.Key).Name} {x.Value.PublishMode.ToDisplayText()}");
        return $"{Accounts.Count} 个账号，{string.Join("、", modes.DefaultIfEmpty("仅演示平台"))}，文字取自{(UseFileNameForText ? "素材名" : "话术库")}";
    }

    /// <summary>
    /// One post per account whose platform has a mode, taking turns by platform; null when no
    /// account posts. Content is picked when each post is made.
    /// </summary>
    public MatrixTask? CreateTask(BusinessScope business, IEnumerable<MatrixAccount> accounts, long scheduleTaskId = 0)
    {
        var tasks = accounts.Where(x => Accounts.Contains(x.Id) && GetMode(x.Platform.Id) != PostPublishMode.None)
            .PlatformInterleavedShuffle()
            .Select(x => (MatrixTask)new SocialBrowserPublishPostTask(x, business, GetMode(x.Platform.Id), UseFileNameForText,
                DisableComment && x.Platform.Id == SocialPlatformId.Instagram, scheduleTaskId))
            .ToList();
        return tasks.Count switch
        {
            0 => null,
            1 => tasks[0],
            _ => new MatrixCompositeTask($"发布内容：{business.Name}", tasks),
        };
    }
}
