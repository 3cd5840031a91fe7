/*
 * Fetches a random avatar image from the asset API and returns it either as a stream or saved to a
 * temporary file. A metadata request carrying the caller's tags returns JSON. The image is then
 * read from its raw_url, or by its id when that address is missing or fails.
 */
using Norvilio.Identity;
using System.Collections.Frozen;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Norvilio.AssetServices.Client;

public sealed class AvatarProvider(IHttpClientFactory httpClientFactory, AuthState state)
{
    public static readonly ReadOnlySet<string> Tags = ["man", "woman", "child", "boy", "gril", "teenage", "asian"];

	public async Task<string?> DownloadRandomAvatarAsync(IReadOnlyCollection<string> tags,
		CancellationToken cancellationToken = default)
	{
        await using var stream = await GetRandomAvatarAsync(tags, cancellationToken).ConfigureAwait(false);
        if (stream is null)
            return null;

        // The temporary file is not deleted here, so the caller owns the returned path.
        var file = Path.GetTempFileName();
		await using(var fs = File.Create(file))
			await stream.CopyToAsync(fs, cancellationToken).ConfigureAwait(false);
		return file;
    }

    public async Task<Stream?> GetRandomAvatarAsync(IReadOnlyCollection<string> tags,
		CancellationToken cancellationToken = default)
	{
		// An empty or null tag collection gives a null query, so the request ends in "tags=" with
		// no value.
		var query = tags is { Count: > 0 } ? String.Join(',', tags) : null;

        var http = CreateHttpClient();

		using var response = await http.GetAsync($"assets/avatar/random?tags={query}", cancellationToken).ConfigureAwait(false);
		if (!response.IsSuccessStatusCode)
			return null;
        var obj = await response.Content.ReadFromJsonAsync<JsonObject>(cancellationToken).ConfigureAwait(false);
        var url = obj?["raw_url"]?.GetValue<string>();
		if (url != null)
		{
			try
			{
				// The raw address may lie on another host, so it is fetched without the user's token.
				return await httpClientFactory.CreateClient(AssetServiceCollectionExtensions.HttpClientName).GetStreamAsync(url, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates, while any other failure on the raw address falls
                // through to fetching the image by id.
                throw;
            }
            catch (Exception) { }
        }
        var guid = obj?["id"]?.GetValue<Guid>();
        if (guid is null)
            return null;
        return await http.GetStreamAsync($"assets/avatar?id={guid}", cancellationToken).ConfigureAwait(false);
    }

    private HttpClient CreateHttpClient()
    {
        // Each call gets a new client from the factory, so the bearer token and language headers
        // set below apply only to this instance.
        var http = httpClientFactory.CreateClient(AssetServiceCollectionExtensions.HttpClientName);

		if (state.AccessToken is not null)
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);

		http.DefaultRequestHeaders.AcceptLanguage.Add(
			new StringWithQualityHeaderValue(Thread.CurrentThread.CurrentUICulture.Name));

        return http;
    }
}
