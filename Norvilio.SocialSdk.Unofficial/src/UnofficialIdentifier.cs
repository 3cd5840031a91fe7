namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// Who or what on a platform, by whichever of its id, user name or link is known.
/// </summary>
public class UnofficialIdentifier
{
    public long Id { get; set; }

    public string? Username { get; set; }

    public string? ProfileUrl { get; set; }
}
