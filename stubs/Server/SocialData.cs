// Stand-in for the maker's social data service under /api/v1/socialdata/ (Norvilio.SocialSdk.Unofficial
// SocialDataClient): Facebook location ids kept by key, in memory. tiktok/region is mapped in Social.cs.
using System.Collections.Concurrent;
using System.Text.Json.Serialization;

namespace StandIn.Server;

public record FacebookLocation([property: JsonPropertyName("k")] string Key,
    [property: JsonPropertyName("i")] long LocationId, [property: JsonPropertyName("l")] string? Location);

public static class SocialDataEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        var locations = new ConcurrentDictionary<string, FacebookLocation>();
        api.MapGet("/socialdata/facebook/location", (string k) =>
            locations.TryGetValue(k, out var location) ? Results.Json(location) : Results.NotFound());
        api.MapPost("/socialdata/facebook/location", (FacebookLocation location) =>
        {
            locations[location.Key] = location;
            return Results.Ok();
        });
    }
}
