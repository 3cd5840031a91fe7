namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// How long each kind of risk signal locks out the pool, the account or the operation.
/// </summary>
public class RiskLockoutSettings
{
    public TimeSpan NetworkError { get; init; } = TimeSpan.FromSeconds(30);

    public TimeSpan PlatformServerError { get; init; } = TimeSpan.FromSeconds(60);

    public TimeSpan IpRateLimit { get; init; } = TimeSpan.FromMinutes(30);

    public TimeSpan RiskSuspected { get; init; } = TimeSpan.FromMinutes(60);

    public TimeSpan AccountSessionExpired { get; init; } = TimeSpan.FromMinutes(30);

    public TimeSpan AccountCookieInvalid { get; init; } = TimeSpan.FromMinutes(30);

    public TimeSpan CollectRateLimit { get; init; } = TimeSpan.FromMinutes(30);

    public TimeSpan TouchRateLimit { get; init; } = TimeSpan.FromMinutes(60);

    public TimeSpan TouchViolated { get; init; } = TimeSpan.FromMinutes(120);

    public TimeSpan TouchDailyLimit { get; init; } = TimeSpan.FromHours(24);

    public TimeSpan OperationRestricted { get; init; } = TimeSpan.FromHours(24);

    public TimeSpan GetDuration(LockoutReason reason) => reason switch
    {
        LockoutReason.NetworkError => NetworkError,
        LockoutReason.PlatformServerError => PlatformServerError,
        LockoutReason.IpRateLimit => IpRateLimit,
        LockoutReason.RiskSuspected => RiskSuspected,
        LockoutReason.AccountSessionExpired => AccountSessionExpired,
        LockoutReason.AccountCookieInvalid => AccountCookieInvalid,
        LockoutReason.CollectRateLimit => CollectRateLimit,
        LockoutReason.TouchRateLimit => TouchRateLimit,
        LockoutReason.TouchViolated => TouchViolated,
        LockoutReason.TouchDailyLimit => TouchDailyLimit,
        LockoutReason.OperationRestricted => OperationRestricted,
        _ => TimeSpan.Zero,
    };
}
