namespace Norvilio.SocialSdk.Unofficial;

public enum UnofficialApiErrorCode
{
    OperationRateLimit,
    AccountCookieInvalid,
}

public class UnofficialApiError(UnofficialApiErrorCode code, string? message = null)
{
    public UnofficialApiErrorCode Code { get; } = code;

    public string? Message { get; } = message;
}
