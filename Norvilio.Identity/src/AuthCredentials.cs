namespace Norvilio.Identity;

/// <summary>
/// The stored sign-in: the tokens the server issued, kept across restarts.
/// </summary>
public class AuthCredentials
{
    public string? UserName { get; set; }

    public string? AccessToken { get; set; }

    public string? RefreshToken { get; set; }

    /// <summary>
    /// Expiry of the access token (unix s).
    /// </summary>
    public long ExpiresAt { get; set; }
}
