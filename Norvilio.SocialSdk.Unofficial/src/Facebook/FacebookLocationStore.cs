namespace Norvilio.SocialSdk.Unofficial.Facebook;

/// <summary>
/// Keeps the location ids on the server (social data), shared by all users.
/// </summary>
internal class FacebookLocationStore(SocialDataClient socialDataClient) : IFacebookLocationStore
{
    public Task<long?> GetLocationIdAsync(string key, CancellationToken cancellationToken = default)
        => socialDataClient.GetFacebookLocationIdAsync(key, cancellationToken);

    public Task SetLocationIdAsync(string key, long locationId, string? location, CancellationToken cancellationToken = default)
        => socialDataClient.SetFacebookLocationIdAsync(key, locationId, location, cancellationToken);
}
