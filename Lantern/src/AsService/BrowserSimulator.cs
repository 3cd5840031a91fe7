using System.Text.Json;
using Microsoft.Web.WebView2.Core;

namespace Lantern.AsService;

/// <summary>
/// Drives a WebView2 page from code: navigation, script evaluation and waiting for the page's
/// network responses.
/// </summary>
public class BrowserSimulator(CoreWebView2 webView)
{
    public CoreWebView2 WebView { get; } = webView;

    /// <summary>
    /// Navigates and returns once the new document has loaded (at most 30 seconds).
    /// </summary>
    public async Task NavigateAsync(string url, CancellationToken cancellationToken = default)
    {
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        timeout.CancelAfter(TimeSpan.FromSeconds(30));
        // The mark lives on the old document only, so its absence means the new one is there.
        await TryEvaluateAsync("window.__simulatorLeaving = true").ConfigureAwait(false);
        WebView.Navigate(url);
        while (await TryEvaluateAsync("!window.__simulatorLeaving && document.readyState === 'complete'").ConfigureAwait(false) != "true")
        {
            await Task.Delay(100, timeout.Token).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs a script and returns its value, read from JSON.
    /// </summary>
    public async Task<T> EvaluateAsync<T>(string script)
        => JsonSerializer.Deserialize<T>(await WebView.ExecuteScriptAsync(script).ConfigureAwait(false))!;

    /// <summary>
    /// Runs a function expression as an async function (so "() => await fetch(...)" works) and
    /// waits for its promise.
    /// </summary>
    public async Task EvaluatePromiseAsync(string script, CancellationToken cancellationToken)
    {
        var function = script.TrimStart().StartsWith("async", StringComparison.Ordinal) ? script : "async " + script;
        await WebView.ExecuteScriptAsync($"({function})()").WaitAsync(cancellationToken).ConfigureAwait(false);
    }

    public Task<string?> GetOuterHtmlAsync(string selector, CancellationToken cancellationToken)
        => EvaluateAsync<string?>($"document.querySelector({JsonSerializer.Serialize(selector)})?.outerHTML ?? null")
            .WaitAsync(cancellationToken);

    /// <summary>
    /// Runs the action and returns the first response it causes that matches.
    /// </summary>
    public async Task<WebViewHttpResponse> RunAndWaitForResponseAsync(Func<Task> action, Func<WebViewHttpResponse, bool> match,
        WaitForResponseOptions options)
    {
        var found = new TaskCompletionSource<WebViewHttpResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
        EventHandler<CoreWebView2WebResourceResponseReceivedEventArgs> handler = async (_, e) =>
        {
            var response = new WebViewHttpResponse(new WebViewHttpRequest(e.Request.Uri), e.Response.StatusCode);
            if (found.Task.IsCompleted || !match(response))
            {
                return;
            }

            if (options.LoadContent)
            {
                try
                {
                    response.Body = await e.Response.GetContentAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The body may be gone (e.g. a redirect); the response is still reported.
                }
            }

            found.TrySetResult(response);
        };
        WebView.WebResourceResponseReceived += handler;
        try
        {
            await action().ConfigureAwait(false);
            return await found.Task.WaitAsync(options.CancellationToken).ConfigureAwait(false);
        }
        finally
        {
            WebView.WebResourceResponseReceived -= handler;
        }
    }

    private async Task<string?> TryEvaluateAsync(string script)
    {
        try
        {
            return await WebView.ExecuteScriptAsync(script).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // The page is between documents.
            return null;
        }
    }
}

public class WebViewHttpRequest(string url)
{
    public string Url { get; } = url;
}

public class WebViewHttpResponse(WebViewHttpRequest request, int statusCode)
{
    public WebViewHttpRequest Request { get; } = request;

    public int StatusCode { get; } = statusCode;

    /// <summary>
    /// The content, when it was asked for and could be read.
    /// </summary>
    public Stream? Body { get; set; }
}

public class WaitForResponseOptions
{
    public bool LoadContent { get; set; }

    public CancellationToken CancellationToken { get; set; }
}
