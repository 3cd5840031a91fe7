using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.AI.Client;

/// <summary>
/// The server's AI operations (the "ai" HTTP client), signed in as the current user.
/// </summary>
internal class AIClient(IHttpClientFactory httpClientFactory, AuthState state) : IAIService
{
    private HttpClient CreateHttpClient()
    {
        var http = httpClientFactory.CreateClient(AIClientServiceCollectionExtensions.HttpClientName);
        if (state.AccessToken is not null)
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);
        return http;
    }

    private async Task<ValueResult<T>> PostAsync<T>(string uri, object request, CancellationToken cancellationToken)
    {
        using var http = CreateHttpClient();
        using var response = await http.PostAsJsonAsync(uri, request, cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<ValueResult<T>>(cancellationToken).ConfigureAwait(false);
    }

    private async IAsyncEnumerable<T> PostStreamingAsync<T>(string uri, object request, [EnumeratorCancellation] CancellationToken cancellationToken) where T : class
    {
        using var http = CreateHttpClient();
        using var message = new HttpRequestMessage(HttpMethod.Post, uri) { Content = JsonContent.Create(request) };
        // Headers first, so updates are yielded as the server writes them.
        using var response = await http.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
        await foreach (var update in response.Content.ReadFromJsonAsAsyncEnumerable<T>(cancellationToken).ConfigureAwait(false))
        {
            if (update is not null)
                yield return update;
        }
    }

    public Task<ValueResult<string>> OptimizeBusinessDescriptionAsync(BusinessDescriptionOptimizeRequest request, CancellationToken cancellationToken)
        => PostAsync<string>("ai/business/optimize", request, cancellationToken);

    public IAsyncEnumerable<KeywordUpdate> GenerateSearchTermsAsync(BusinessExtractRequest request, CancellationToken cancellationToken)
        => PostStreamingAsync<KeywordUpdate>("ai/business/searchterms", request, cancellationToken);

    public Task<ValueResult<HashSet<string>>> GenerateBusinessTagsAsync(BusinessExtractRequest request, CancellationToken cancellationToken)
        => PostAsync<HashSet<string>>("ai/business/tags", request, cancellationToken);

    public Task<ValueResult<string>> TranslateAsync(TranslateRequest request, CancellationToken cancellationToken = default)
    {
        // Nothing meaningful to translate comes back as it is, without a request.
        if (TextUtil.IsNoMeaningfulText(request.Text))
            return Task.FromResult(new ValueResult<string>(request.Text));
        return PostAsync<string>("ai/translate", request, cancellationToken);
    }

    public async IAsyncEnumerable<AIChatCompletionUpdate> TranslateStreamingAsync(TranslateRequest request, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        if (TextUtil.IsNoMeaningfulText(request.Text))
        {
            yield return new AIChatCompletionUpdate(request.Text);
            yield break;
        }
        await foreach (var update in PostStreamingAsync<AIChatCompletionUpdate>("ai/translate/stream", request, cancellationToken).ConfigureAwait(false))
        {
            if (update.Content is not null)
                yield return update;
        }
    }

    public Task<ValueResult<string>> LanguageDetectAsync(LanguageDetectRequest request, CancellationToken cancellationToken = default)
        => PostAsync<string>("ai/language", request, cancellationToken);

    public Task<ValueResult<int>> BloggerMatchAsync(BloggerMatchRequest request, CancellationToken cancellationToken = default)
        => PostAsync<int>("ai/blogger/match", request, cancellationToken);

    public Task<ValueResult<GroupMatchResult>> GroupMatchAsync(GroupMatchRequest request, CancellationToken cancellationToken = default)
        => PostAsync<GroupMatchResult>("ai/group/match", request, cancellationToken);

    public Task<ValueResult<string>> BloggerRegionRecognizeAsync(BloggerRegionRecognizeRequest request, CancellationToken cancellationToken = default)
        => PostAsync<string>("ai/blogger/region", request, cancellationToken);
}
