/*
 * Byte-backed sizes: Auto is zero, then Xs through Xl, then Full.
 */
namespace Norvilio.OneSite;

public enum OneSiteSize : byte
{
    Auto,
    Xs,
    Sm,
    Md,
    Lg,
    Xl,
    Full,
}
