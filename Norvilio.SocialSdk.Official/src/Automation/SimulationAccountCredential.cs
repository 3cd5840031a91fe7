namespace Norvilio.SocialSdk.Automation;

/// <summary>
/// What a simulator signs in with.
/// </summary>
public class SimulationAccountCredential
{
    public string? RawId { get; init; }

    public string? Username { get; init; }

    public string? Password { get; init; }

    public string? TwoFactorCode { get; init; }
}
