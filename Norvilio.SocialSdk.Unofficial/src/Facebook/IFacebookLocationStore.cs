namespace Norvilio.SocialSdk.Unofficial.Facebook;

/// <summary>
/// Facebook's location ids by key (the place as searched for), kept once found.
/// </summary>
public interface IFacebookLocationStore
{
    /// <summary>
    /// The location id kept for the key, or null.
    /// </summary>
    Task<long?> GetLocationIdAsync(string key, CancellationToken cancellationToken = default);

    Task SetLocationIdAsync(string key, long locationId, string? location, CancellationToken cancellationToken = default);
}
