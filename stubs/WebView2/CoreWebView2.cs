// Stands in for Microsoft.Web.WebView2.Core.CoreWebView2 of the WebView2 runtime (Windows only): one chromium page
// driven through PuppeteerSharp. Requests matching a filter are handed to WebResourceRequested and answered with its
// Response; every response is reported to WebResourceResponseReceived; window.chrome.webview carries web messages both
// ways. Events are raised on the creating thread's context.
using System.Text.RegularExpressions;
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.Core;

public enum CoreWebView2WebResourceContext
{
    All,
}

public enum CoreWebView2CapturePreviewImageFormat
{
    Png,
    Jpeg,
}

public class CoreWebView2Settings
{
    public bool IsScriptEnabled { get; set; } = true;
    public bool IsWebMessageEnabled { get; set; } = true;
}

public class CoreWebView2
{
    private const string Bridge = """
        (() => {
          const listeners = [];
          window.chrome = window.chrome || {};
          window.chrome.webview = {
            postMessage: m => window.__webview_postMessage(typeof m === 'string' ? m : JSON.stringify(m)),
            addEventListener: (type, f) => { if (type === 'message') listeners.push(f); },
            removeEventListener: (type, f) => { const i = listeners.indexOf(f); if (i >= 0) listeners.splice(i, 1); },
            __dispatch: data => listeners.forEach(f => f({ data })),
          };
        })();
        """;

    private readonly SynchronizationContext _context;
    private readonly List<Regex> _filters = [];
    private readonly Lock _postingLock = new();
    private Task _posting = Task.CompletedTask;

    internal CoreWebView2(CoreWebView2Environment environment, IPage page)
    {
        Environment = environment;
        Page = page;
        _context = SynchronizationContext.Current ?? new SynchronizationContext();
    }

    internal IPage Page { get; }

    public CoreWebView2Environment Environment { get; }

    public CoreWebView2Settings Settings { get; } = new();

    public CoreWebView2CookieManager CookieManager => new(Page);

    public event EventHandler<CoreWebView2WebMessageReceivedEventArgs>? WebMessageReceived;

    public event EventHandler<CoreWebView2WebResourceRequestedEventArgs>? WebResourceRequested;

    public event EventHandler<CoreWebView2WebResourceResponseReceivedEventArgs>? WebResourceResponseReceived;

    internal async Task InitializeAsync()
    {
        await Page.ExposeFunctionAsync<string, object?>("__webview_postMessage", message =>
        {
            if (Settings.IsWebMessageEnabled)
            {
                _context.Post(_ => WebMessageReceived?.Invoke(this, new(Page.Url, message)), null);
            }
            return null;
        });
        await Page.EvaluateExpressionOnNewDocumentAsync(Bridge);
        await Page.SetRequestInterceptionAsync(true);
        Page.Response += (_, e) => _context.Post(_ => WebResourceResponseReceived?.Invoke(this,
            new(new CoreWebView2WebResourceRequest(e.Response.Url), new CoreWebView2WebResourceResponseView(e.Response))), null);
        Page.Request += async (_, e) =>
        {
            try
            {
                await AnswerAsync(e.Request);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"WebView2 stand-in: {e.Request.Url}: {ex.Message}");
            }
        };
    }

    private async Task AnswerAsync(IRequest request)
    {
        CoreWebView2WebResourceResponse? response = null;
        if (_filters.Any(f => f.IsMatch(request.Url)))
        {
            var args = new CoreWebView2WebResourceRequestedEventArgs(new CoreWebView2WebResourceRequest(request.Url));
            var handled = new TaskCompletionSource();
            _context.Post(_ =>
            {
                try { WebResourceRequested?.Invoke(this, args); }
                finally { handled.SetResult(); }
            }, null);
            await handled.Task;
            response = args.Response;
        }

        if (response is null)
        {
            await request.ContinueAsync();
            return;
        }

        var body = new MemoryStream();
        response.Content?.CopyTo(body);
        var headers = response.Headers.Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(h => h.Split(':', 2))
            .Where(h => h.Length == 2 && !string.IsNullOrWhiteSpace(h[1]))
            .ToDictionary(h => h[0].Trim(), h => (object)h[1].Trim());
        await request.RespondAsync(new ResponseData
        {
            Status = (System.Net.HttpStatusCode)response.StatusCode,
            BodyData = body.ToArray(),
            Headers = headers,
        });
    }

    public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext resourceContext)
        => _filters.Add(new Regex("^" + Regex.Escape(uri).Replace(@"\*", ".*").Replace(@"\?", ".") + "$"));

    public async Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
        => (await Page.EvaluateExpressionOnNewDocumentAsync(javaScript)).Identifier;

    public void Navigate(string uri) => _ = NavigateAsync(uri);

    private async Task NavigateAsync(string uri)
    {
        try
        {
            await Page.SetJavaScriptEnabledAsync(Settings.IsScriptEnabled);
            await Page.GoToAsync(uri);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"WebView2 stand-in: navigation to {uri}: {ex.Message}");
        }
    }

    /// <summary>Hands the message to the page's 'message' listeners, in the order posted.</summary>
    public void PostWebMessageAsString(string webMessageAsString)
    {
        lock (_postingLock)
        {
            _posting = _posting.ContinueWith(_ => Page.EvaluateFunctionAsync("m => window.chrome.webview.__dispatch(m)", webMessageAsString)).Unwrap();
        }
    }

    /// <summary>Runs the script in the page and returns its result as JSON.</summary>
    public async Task<string> ExecuteScriptAsync(string javaScript)
        => (await Page.EvaluateExpressionAsync<System.Text.Json.JsonElement?>(javaScript))?.GetRawText() ?? "null";

    /// <summary>Writes a picture of the page as it shows now to <paramref name="imageStream"/>.</summary>
    public async Task CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat imageFormat, Stream imageStream)
        => await imageStream.WriteAsync(await Page.ScreenshotDataAsync(new ScreenshotOptions
        {
            Type = imageFormat == CoreWebView2CapturePreviewImageFormat.Png ? ScreenshotType.Png : ScreenshotType.Jpeg,
        }));
}

public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
{
    private readonly string _message;

    internal CoreWebView2WebMessageReceivedEventArgs(string source, string message)
    {
        Source = source;
        _message = message;
    }

    public string Source { get; }

    public string TryGetWebMessageAsString() => _message;
}

public class CoreWebView2WebResourceRequest
{
    internal CoreWebView2WebResourceRequest(string uri) => Uri = uri;

    public string Uri { get; }
}

public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
{
    internal CoreWebView2WebResourceRequestedEventArgs(CoreWebView2WebResourceRequest request) => Request = request;

    public CoreWebView2WebResourceRequest Request { get; }

    public CoreWebView2WebResourceResponse? Response { get; set; }
}

public class CoreWebView2WebResourceResponseReceivedEventArgs : EventArgs
{
    internal CoreWebView2WebResourceResponseReceivedEventArgs(CoreWebView2WebResourceRequest request, CoreWebView2WebResourceResponseView response)
    {
        Request = request;
        Response = response;
    }

    public CoreWebView2WebResourceRequest Request { get; }

    public CoreWebView2WebResourceResponseView Response { get; }
}

public class CoreWebView2WebResourceResponseView
{
    private readonly IResponse _response;

    internal CoreWebView2WebResourceResponseView(IResponse response) => _response = response;

    public int StatusCode => (int)_response.Status;

    public string ReasonPhrase => _response.StatusText;

    public async Task<Stream> GetContentAsync() => new MemoryStream(await _response.BufferAsync());
}

public class CoreWebView2WebResourceResponse
{
    internal CoreWebView2WebResourceResponse(Stream? content, int statusCode, string reasonPhrase, string headers)
    {
        Content = content;
        StatusCode = statusCode;
        ReasonPhrase = reasonPhrase;
        Headers = headers;
    }

    public Stream? Content { get; }
    public int StatusCode { get; }
    public string ReasonPhrase { get; }
    public string Headers { get; }
}
