/*
 * Reads standard JWT claims by their short names from a ClaimsPrincipal. Each getter returns the
 * first matching claim's value or null, and each TryGet parses that value, returning false when
 * the claim is absent or malformed.
 */
using System.Security.Claims;

namespace Norvilio.Identity;

public static class ClaimsPrincipalExtensions
{
    public static string GetRole(this ClaimsPrincipal principal) => principal.FindFirst("role")?.Value;
    public static string GetSubject(this ClaimsPrincipal principal) => principal.FindFirst("sub")?.Value;
    public static string GetPreferredUserName(this ClaimsPrincipal principal) => principal.FindFirst("preferred_username")?.Value;
    public static string GetName(this ClaimsPrincipal principal) => principal.FindFirst("name")?.Value;

    public static bool TryGetSubjectAsGuid(this ClaimsPrincipal principal, out Guid sub)
        => Guid.TryParse(principal.GetSubject(), out sub);
    public static bool TryGetDeviceIdAsGuid(this ClaimsPrincipal principal, out Guid deviceId)
        => Guid.TryParse(principal.FindFirst("device_id")?.Value, out deviceId);
    public static bool TryGetJwtIdAsGuid(this ClaimsPrincipal principal, out Guid jwtId)
        => Guid.TryParse(principal.FindFirst("jti")?.Value, out jwtId);

    /// <summary>
    /// The exp value is parsed as a long without conversion; under the JWT standard it counts
    /// seconds since the Unix epoch.
    /// </summary>
    public static bool TryGetExpirationAsLong(this ClaimsPrincipal principal, out long expiration)
        => long.TryParse(principal.FindFirst("exp")?.Value, out expiration);
}
