using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Official;

/// <summary>
/// Where the sign-in by a <see cref="SocialAuthQrCode"/> stands.
/// </summary>
public class SocialAuthQrCodeState
{
    [JsonPropertyName("s")]
    public required SocialAuthQrCodeStatus Status { get; init; }
}
