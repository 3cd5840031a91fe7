namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// A group found on a platform, as its search or page shows it.
/// </summary>
public class UnofficialGroupInfo : UnofficialIdentifier
{
    public string? Name { get; set; }

    public string? Bio { get; set; }

    public string? AvatarUrl { get; set; }

    public int? MemberCount { get; set; }
}
