/*
 * Enumerates API failure kinds in one byte, grouped as account, lookup and limit, request,
 * response, channel, post and message cases. Values count up from zero in declaration order, so
 * inserting or reordering members changes the stored numbers.
 */
namespace Norvilio.SocialSdk.Official;

public enum SocialApiErrorCode : byte
{
    AccountTokenMissing,
    AccountUnauthorized,
    AccountAuthorizationExpired,
    AccountUnavailabled,
    AccountIdentityConfirmationRequired,
    AccountPermissionDenied,

    NotFound,
    RateLimit,
    AccessLimit,

    RequestConnectionFailed,
    RequestParameterInvalid,
    RequestFailed,
    RequestTimeout,

    ResponseEmpty,
    ResponseUnexpected,
    ResponseFailed,
    ResponseServerError,

    ChannelRequired,
    ChannelNotFound,
    ChannelUnauthorized,
    ChannelNotAvailabled,

    PostContentValidationFailed,
    PostFileUploadFailed,

    MessageOutsideTimeWindow
}
