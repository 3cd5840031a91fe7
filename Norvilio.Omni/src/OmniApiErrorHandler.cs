using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Exceptions;

namespace Norvilio.Omni;

/// <summary>
/// Turns the server's Omni errors (code 120, <see cref="OmniErrorCode"/>) into messages for the user.
/// </summary>
public class OmniApiErrorHandler(IStringLocalizer localizer) : IApiErrorHandler
{
    public void Handle(ApiError error)
    {
        if (error.ErrorCode != (int)ApiErrorCode.OmniError)
            return;
        var key = (OmniErrorCode)error.SubCode switch
        {
            OmniErrorCode.Unauthorized => "omni:error.unauthorized",
            OmniErrorCode.AccountUnavailabled => "omni:error.account.unavailable",
            OmniErrorCode.AccountPrePlatformLimit => "omni:error.account.limit",
            OmniErrorCode.PostDailyLimit => "omni:error.post.daily_limit",
            OmniErrorCode.PostFetchLimit => "omni:error.post.fetch_limit",
            _ => null,
        };
        if (key is not null)
            throw new InvalidOperationException(localizer[key]);
    }
}
