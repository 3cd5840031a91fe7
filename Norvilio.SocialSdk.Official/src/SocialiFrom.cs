namespace Norvilio.SocialSdk.Official;

/// <summary>
/// The sender of a direct message or a reply.
/// </summary>
public class SocialiFrom
{
    public required string RawId { get; init; }

    public string? Name { get; init; }
}
