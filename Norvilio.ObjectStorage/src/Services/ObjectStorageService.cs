using System.Net.Http.Headers;
using System.Net.Http.Json;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.ObjectStorage.Services;

/// <summary>
/// The object storage API: the user's resources and categories, and upload sessions whose bytes go
/// to the URL the server hands out.
/// </summary>
internal sealed class ObjectStorageService(IHttpClientFactory httpClientFactory, AuthState state)
    : IOssResourceService, IOssUploadService
{
    HttpClient CreateHttpClient()
    {
        var http = httpClientFactory.CreateClient(ObjectStorageClientServiceCollectionExtensions.HttpClientName);
        if (state.AccessToken is not null)
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);
        // The invariant culture has no name to send.
        if (Thread.CurrentThread.CurrentUICulture.Name is { Length: > 0 } language)
            http.DefaultRequestHeaders.AcceptLanguage.Add(new(language));
        return http;
    }

    async Task<T> ReadAsync<T>(Func<HttpClient, Task<HttpResponseMessage>> send, CancellationToken cancellationToken = default)
    {
        using var http = CreateHttpClient();
        using var response = await send(http).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<T>(cancellationToken).ConfigureAwait(false);
    }

    async Task SendAsync(Func<HttpClient, Task<HttpResponseMessage>> send, CancellationToken cancellationToken = default)
    {
        using var http = CreateHttpClient();
        using var response = await send(http).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
    }

    public Task<OssApiResourceResult> GetResourcesAsync(CancellationToken cancellationToken)
        => ReadAsync<OssApiResourceResult>(http => http.GetAsync("oss/resource", cancellationToken), cancellationToken);

    public Task<OssApiResourceCreationResult> CreateResourceAsync(OssApiResourceCreationRequest request, CancellationToken cancellationToken)
        => ReadAsync<OssApiResourceCreationResult>(http => http.PostAsJsonAsync("oss/resource", request, cancellationToken), cancellationToken);

    public Task<OssApiId> CreateCategoryAsync(OssApiResourceCategoryCreationRequest request)
        => ReadAsync<OssApiId>(http => http.PostAsJsonAsync("oss/category", request));

    public Task RenameResourceAsync(long resourceId, string name)
        => SendAsync(http => http.PutAsJsonAsync($"oss/resource/{resourceId}", new OssApiRenameRequest { Name = name }));

    public Task RenameCategoryAsync(long categoryId, string name)
        => SendAsync(http => http.PutAsJsonAsync($"oss/category/{categoryId}", new OssApiRenameRequest { Name = name }));

    public Task MoveAsync(List<long> resourceIds, long? categoryId)
        => SendAsync(http => http.PostAsJsonAsync($"oss/resource/move?category={categoryId}", new OssApiIds { Ids = resourceIds }));

    public Task DeleteCategoryAsync(long id)
        => SendAsync(http => http.DeleteAsync($"oss/category/{id}"));

    public Task DeleteResourceAsync(long id)
        => SendAsync(http => http.DeleteAsync($"oss/resource/{id}"));

    public Task DeleteResourceAsync(List<long> ids)
        => SendAsync(http => http.PostAsJsonAsync("oss/resource/delete", new OssApiIds { Ids = ids }));

    public Task<OssApiUploadInitResult> UploadInitAsync(OssApiUploadInitRequest init, CancellationToken cancellationToken = default)
        => ReadAsync<OssApiUploadInitResult>(http => http.PostAsJsonAsync("oss/upload", init, cancellationToken), cancellationToken);

    public Task CancelAsync(Guid uploadId, CancellationToken cancellationToken = default)
        => SendAsync(http => http.DeleteAsync($"oss/upload/{uploadId}", cancellationToken), cancellationToken);
}
