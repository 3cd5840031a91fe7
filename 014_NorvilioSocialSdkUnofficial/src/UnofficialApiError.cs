namespace Norvilio.SocialSdk.Unofficial;

public enum UnofficialApiErrorCode
{
    /// <summary>
    /// The platform's API is not reached through this client.
    /// </summary>
    NotSupported,
    OperationRateLimit,
    AccountCookieInvalid,
}

public record UnofficialApiError(UnofficialApiErrorCode Code, string? Message = null);
