/*
 * Streams a translation of a TranslateRequest from the Omni API's ai/translate endpoint as a
 * sequence of chat-completion updates. It uses the base class's client, which carries the bearer
 * token and UI language.
 */
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Threading;
using Norvilio.AI;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.Omni.Services;

internal class OmniAIService(IHttpClientFactory httpClientFactory, AuthState state) : OmniApiServiceBase(httpClientFactory, state), IOmniAIService
{
    /// <inheritdoc />
    public async IAsyncEnumerable<AIChatCompletionUpdate> TranslateStreamingAsync(TranslateRequest model, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // When IsNoMeaningfulText is true, the text comes back unchanged as a single update and no
        // request is sent.
        if (TextUtil.IsNoMeaningfulText(model.Text))
        {
            yield return new AIChatCompletionUpdate(model.Text);
            yield break;
        }

        using var client = CreateHttpClient();
        using var content = JsonContent.Create(model);
        using var request = new HttpRequestMessage(HttpMethod.Post, "ai/translate") { Content = content };

        // ResponseHeadersRead lets the body be streamed below rather than buffered, and the status
        // is checked before any update is read.
        using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                                         .ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken)
                      .ConfigureAwait(false);

        await foreach (var update in response.Content
                                              .ReadFromJsonAsAsyncEnumerable<AIChatCompletionUpdate>(cancellationToken)
                                              .ConfigureAwait(false))
        {
            // Null elements and updates with null content are skipped.
            if (update?.Content is null)
                continue;

            yield return update;
        }
    }
}
