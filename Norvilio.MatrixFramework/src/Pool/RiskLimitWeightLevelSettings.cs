namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// The limits of one operation kind for one weight level. A limit of 0 means no limit. Collect's
/// MaxUsesLimit counts 5 minutes, the others 24 hours.
/// </summary>
public class RiskLimitOperationOptions
{
    public IntegerRange IntervalSeconds { get; set; }

    public int MaxUsesLimit { get; set; }

    public int MaxSuccessLimit { get; set; }

    public int MaxFailureLimit { get; set; }

    public int MaxConsecutiveFailure { get; set; }
}

/// <summary>
/// The limits of the accounts of one weight level. MessageOptions.IntervalSeconds is the pause
/// between two touches of any kind (message, follow, like, comment).
/// </summary>
public class RiskLimitWeightLevelSettings
{
    public RiskLimitOperationOptions CollectOptions { get; set; } = new()
    {
        IntervalSeconds = new(5, 15),
        MaxUsesLimit = 30,
    };

    public RiskLimitOperationOptions MessageOptions { get; set; } = new()
    {
        IntervalSeconds = new(60, 180),
        MaxUsesLimit = 30,
        MaxSuccessLimit = 20,
        MaxFailureLimit = 10,
        MaxConsecutiveFailure = 3,
    };

    public RiskLimitOperationOptions FollowOptions { get; set; } = new() { MaxUsesLimit = 50 };

    public RiskLimitOperationOptions LikeOptions { get; set; } = new() { MaxUsesLimit = 100 };

    public RiskLimitOperationOptions CommentOptions { get; set; } = new()
    {
        MaxUsesLimit = 30,
        MaxSuccessLimit = 20,
        MaxFailureLimit = 10,
        MaxConsecutiveFailure = 3,
    };
}
