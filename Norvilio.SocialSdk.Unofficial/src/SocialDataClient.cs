/*
 * Wraps the named "socialdata" HTTP client to fetch a TikTok user's region and language and to
 * read and store a Facebook location id under a string key. Each call creates its own client from
 * the factory, so calls share no state beyond the factory, and relative paths resolve against that
 * named client's base address. Reads turn a failed status into null, while the store throws.
 */
using System;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using JsonCraft.JsonPath;

namespace Norvilio.SocialSdk.Unofficial;

using Microsoft.Extensions.Http;
using IHttpClientFactory = System.Net.Http.IHttpClientFactory;

class SocialDataClient
{
    private IHttpClientFactory _httpClient;

    public SocialDataClient(IHttpClientFactory httpClientFactory)
    {
        _httpClient = httpClientFactory;
    }

    public async Task<RegionAndLanguage?> GetTikTokUserRegionAsync(long id, CancellationToken cancellationToken)
    {
        // Disposing a factory-made client leaves its pooled handler alive, so one client per call
        // reuses connections.
        using var http = _httpClient.CreateClient("socialdata");
        using var response = await http.GetAsync($"tiktok/region?id={id}", cancellationToken).ConfigureAwait(false);
        // A non-success status or a JSON null body yields null. Transport failures and
        // cancellation still throw.
        if (response.IsSuccessStatusCode)
        {
            return await response.Content.ReadFromJsonAsync<RegionAndLanguage>(cancellationToken).ConfigureAwait(false);
        }

        return null;
    }

    /// <summary>
    /// The location id kept for the key; null when none is (a non-success status).
    /// </summary>
    public async Task<long?> GetFacebookLocationIdAsync(string key, CancellationToken cancellationToken)
    {
        using var http = _httpClient.CreateClient("socialdata");
        // The key is escaped so that characters such as '&' or '=' stay inside the query value;
        // for example "a&b" is sent as "a%26b".
        using var response = await http.GetAsync($"facebook/location?k={Uri.EscapeDataString(key)}", cancellationToken).ConfigureAwait(false);
        if (response.IsSuccessStatusCode)
        {
            // Since Key and LocationId are required, a body missing "k" or "i" throws a
            // JsonException, while a JSON null body gives null through "?.".
            return (await response.Content.ReadFromJsonAsync<FacebookLocationId>(cancellationToken).ConfigureAwait(false))?.LocationId;
        }

        return null;
    }

    public async Task SetFacebookLocationIdAsync(string key, long locationId, string? location, CancellationToken cancellationToken)
    {
        using var http = _httpClient.CreateClient("socialdata");
        using var response = await http.PostAsJsonAsync("facebook/location",
            new FacebookLocationId { Key = key, LocationId = locationId, Location = location }, cancellationToken).ConfigureAwait(false);
        // A failed status throws HttpRequestException, unlike the getters, which return null.
        response.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Serves as both the GET response shape and the POST body, mapped to the short JSON names "k",
    /// "i" and "l".
    /// </summary>
    private class FacebookLocationId
    {
        [JsonPropertyName("k")]
        public required string Key { get; set; }

        [JsonPropertyName("i")]
        public required long LocationId { get; set; }

        [JsonPropertyName("l")]
        public string? Location { get; set; }
    }
}
