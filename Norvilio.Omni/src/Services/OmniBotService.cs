/*
 * Creates, updates and deletes bots through the Omni API's bot route, each call building a fresh
 * client that carries the current token and UI language. Creation returns the new id, which must
 * not be empty, while update and deletion only check for success.
 */
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.Omni.Services;

/// <inheritdoc cref="IOmniBotService"/>
public sealed class OmniBotService(IHttpClientFactory httpClientFactory, AuthState state)
    : OmniApiServiceBase(httpClientFactory, state), IOmniBotService
{
    /// <inheritdoc/>
    public async Task<OmniApiId> CreateAsync(OmniApiBotCreationRequest request, CancellationToken cancellationToken)
    {
        // These steps match ReadAsync in the base class: create a client, send the request, then
        // read a non-null result.
        using var client = CreateHttpClient();
        using var response = await client.PostAsJsonAsync("bot", request, cancellationToken)
                                         .ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<OmniApiId>(cancellationToken)
                             .ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public Task UpdateAsync(OmniApiBotUpdateRequest request, CancellationToken cancellationToken)
        => SendAsync(client => client.PutAsJsonAsync("bot", request, cancellationToken), cancellationToken);

    /// <inheritdoc/>
    public Task DeleteAsync(long botId)
        => SendAsync(client => client.DeleteAsync($"bot/{botId}"));
}
