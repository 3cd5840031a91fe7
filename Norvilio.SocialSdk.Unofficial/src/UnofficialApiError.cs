namespace Norvilio.SocialSdk.Unofficial;

public enum UnofficialApiErrorCode
{
    /// <summary>
    /// The platform's API is not reached through this client.
    /// </summary>
    NotSupported,
    OperationRateLimit,
    AccountCookieInvalid,
    /// <summary>
    /// A page or reply whose data could not be read.
    /// </summary>
    InvalidContent,
}

public record UnofficialApiError(UnofficialApiErrorCode Code, string? Message = null);
