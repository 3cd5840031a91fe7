using System.Collections.Concurrent;

namespace Norvilio.SocialSdk.Unofficial.Facebook;

/// <summary>
/// Keeps the location ids for the life of the program.
/// </summary>
public class FacebookLocationInMemoryStore : IFacebookLocationStore
{
    private readonly ConcurrentDictionary<string, long> _locationIds = new();

    public Task<long?> GetLocationIdAsync(string key, CancellationToken cancellationToken = default)
        => Task.FromResult(_locationIds.TryGetValue(key, out var locationId) ? locationId : (long?)null);

    public Task SetLocationIdAsync(string key, long locationId, string? location, CancellationToken cancellationToken = default)
    {
        _locationIds[key] = locationId;
        return Task.CompletedTask;
    }
}
