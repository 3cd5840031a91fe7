namespace Norvilio.MatrixFramework;

/// <summary>
/// Why an account (or the whole pool) is locked out; one value per lockout duration of the risk
/// limit settings.
/// </summary>
public enum LockoutReason
{
    None,
    NetworkError,
    PlatformServerError,
    IpRateLimit,
    RiskSuspected,
    AccountSessionExpired,
    AccountCookieInvalid,
    CollectRateLimit,
    TouchRateLimit,
    TouchViolated,
    TouchDailyLimit,
    OperationRestricted,
}
