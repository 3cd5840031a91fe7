/*
 * Byte-backed QR login states, with zero as the unset default.
 */
namespace Norvilio.SocialSdk.Official;

public enum SocialAuthQrCodeStatus : byte
{
    Unkonwn = 0,
    New,
    Expired,
    Scanned,
    Confirmed,
    Authorized,
    AuthorizeFailed,
}
