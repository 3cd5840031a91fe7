/*
 * Byte-backed kinds of contact entry: phone, email, address, and messaging or social services.
 */
namespace Norvilio.OneSite.Contents;

public enum ContactType : byte
{
    Phone,
    Email,
    Address,
    TikTok,
    Facebook,
    Instagram,
    Threads,
    WhatsApp,
    Telegram,
    YouTube,
    X,
    WeChat,
    QQ,
}
