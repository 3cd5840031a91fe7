namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// How often an account did one operation in the last 24 hours.
/// </summary>
public readonly record struct UseState(int Total, int Success, int Failed, int FailedConsecutive);

/// <summary>
/// The accounts of a pool per use scenario: all that may be used, those at work, those locked out
/// or at a limit, and the idle rest.
/// </summary>
public class UsageAccountSnapshot
{
    public int CollectTotal { get; init; }

    public int CollectInUsed { get; init; }

    public int CollectIdle { get; init; }

    public int CollectLimit { get; init; }

    public int TouchTotal { get; init; }

    public int TouchInUsed { get; init; }

    public int TouchIdle { get; init; }

    public int TouchLimit { get; init; }
}

public class ConcurrencyOptions
{
    /// <summary>
    /// How many browser environments may run automation at the same time.
    /// </summary>
    public int MaxBrowserAutomationConcurrency { get; set; } = 3;
}
