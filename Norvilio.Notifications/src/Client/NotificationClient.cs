using System.Net.Http.Headers;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.Notifications.Client;

/// <summary>
/// The signed-in user's notifications on the server.
/// </summary>
public class NotificationClient(IHttpClientFactory httpClientFactory, AuthState state)
{
    private HttpClient CreateHttpClient()
    {
        var http = httpClientFactory.CreateClient(NotificationClientServiceCollectionExtensions.HttpClientName);
        if (state.AccessToken is not null)
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);
        return http;
    }

    /// <summary>
    /// Newest first.
    /// </summary>
    public async Task<List<NotificationEvent>> GetNotificationsAsync(CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient().GetAsync("notifications", cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<List<NotificationEvent>>(cancellationToken).ConfigureAwait(false);
    }

    public async Task MarkAllReadAsync(CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient().PostAsync("notifications/read", null, cancellationToken).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
    }
}
