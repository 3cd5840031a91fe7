/*
 * Start, Center and End alignment as bytes, with Start as the zero default.
 */
namespace Norvilio.OneSite;

public enum OneSiteAlign : byte
{
    Start,
    Center,
    End,
}
