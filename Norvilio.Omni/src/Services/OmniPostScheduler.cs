/*
 * Talks to the API's post-scheduling endpoint. Scheduling sends the request as JSON and returns
 * the resulting id. Cancelling sends a DELETE through the base class's send helper, and a query
 * flag decides whether the post is deleted as well.
 */
using Norvilio.Identity;
using Norvilio.Omni.Generated;
using Norvilio.Omni.Generated.Models;
using Welrevel.Extensions.Http;
using System.Net.Http.Json;

namespace Norvilio.Omni.Services;

internal class OmniPostScheduler(
    IHttpClientFactory httpClientFactory,
    AuthState state)
    : OmniApiServiceBase(httpClientFactory, state), IOmniPostScheduler
{
    public async Task<OmniApiId> ScheduleAsync(OmniApiPostPublishRequest request, CancellationToken cancellationToken)
    {
        // Each call creates its own client and disposes of it when the method returns.
        using var httpClient = CreateHttpClient();

        using var response = await httpClient.PostAsJsonAsync(
                "core/post/schedule",
                request,
                cancellationToken)
            .ConfigureAwait(false);

        // The body must be read here, before the response is disposed at the end of the method.
        var result = await response.ReadFromApiNotNullResultAsync<OmniApiId>(cancellationToken).ConfigureAwait(false);
        return result;
    }

    /// <summary>
    /// Cancels the post's schedule; with <paramref name="delete"/> the post goes too.
    /// </summary>
    public Task CancelAsync(long postId, bool delete, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/post/schedule/{postId}?delete={delete}", cancellationToken), cancellationToken);
}
