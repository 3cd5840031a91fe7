using Avalonia.Threading;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.HtmlRendering;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
namespace Lantern.Blazor
{
    public class LanternBlazorWindow : BrowserWindow
    {
        private readonly LanternWebViewManager _webviewManager;

        public LanternBlazorWindow(BrowserWindowOptions options, IServiceProvider services, Type compoentType, string selector)
            : base(options)
        {
            // Built in the constructor, so the root component is registered before the WebView
            // exists; the manager needs IFileProvider in services.
            _webviewManager = new LanternWebViewManager(this, services, compoentType, selector);
        }

        protected async override void OnWebViewInitialized()
        {
            // Registered before any document loads so the Blazor script finds window.external on
            // its first run.
            await WebView.AddScriptToExecuteOnDocumentCreatedAsync("""
                window.external = {
                    sendMessage: function(message) {
                        window.chrome.webview.postMessage(message);
                    },
                    receiveMessage: function(callback) {
                        window.chrome.webview.addEventListener('message', function(e) { callback(e.data); });
                    }
                };
                """);

            // The wildcard filter makes WebView2 raise WebResourceRequested for every URL and
            // resource type; a request left without a Response falls through to normal loading.
            WebView.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);

            WebView.WebMessageReceived += (o, e) =>
            {
                var message = e.TryGetWebMessageAsString();

                if (message is not null)
                {
                    _webviewManager.ReceiveMessage(message);
                }
            };

            WebView.WebResourceRequested += (o, e) =>
            {
                // The URL is unescaped first, so a path containing %20 is looked up with a real
                // space.
                var uri = Uri.UnescapeDataString(e.Request.Uri).AsSpan();

                // Determine the scheme
                var schemeNameSepIndex = uri.IndexOf("://");
                // URLs without a scheme separator are left to WebView2's default handling.
                if (schemeNameSepIndex == -1)
                {
                    return;
                }

                if(uri.StartsWith("file://") && uri.Length > 7)
                {
                    uri = uri[7..].TrimStart('/');

                    var end = uri.IndexOf('?');
                    string path;
                    if (end > 0)
                    {
                        path = uri[..end].ToString(); 
                    }
                    else
                    {
                        path = uri.ToString();
                    }
                    path = path.TrimEnd('/', '\\');

                    // File.Exists is false for directories and unreadable paths, which therefore
                    // get a 404.
                    if (File.Exists(path))
                    {
                        using (var fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The file is copied into memory so the handle closes with the using
                            // block while WebView2 still reads the response stream from position
                            // 0.
                            var ms = new MemoryStream();
                            fileStream.CopyTo(ms);
                            ms.Seek(0, SeekOrigin.Begin);

                            // Every local file is served as application/octet-stream, whatever its
                            // extension.
                            e.Response = WebView.Environment.CreateWebResourceResponse(
                                ms, 200, "OK", $"Content-Type: application/octet-stream");
                        }
                    }
                    else
                    {                       
                        e.Response = WebView.Environment.CreateWebResourceResponse(
                            null, 404, "NotFound", $"Content-Type: application/octet-stream");
                        return;
                    }
                }
                else
                {
                    if (!uri.StartsWith(LanternWebViewManager.AppBaseUrlString, StringComparison.Ordinal))
                    {
                        return;
                    }

                    var allowFallbackOnHostPage = true;

                    // Skips the scheme, leaving host and path, e.g.
                    // "localhost/_framework/blazor.webview.js".
                    var appRelativePath = uri[(schemeNameSepIndex + 3)..];

                    var endOfPath = appRelativePath.IndexOf('/');
                    if (endOfPath > 0)
                    {
                        // If the last path segment includes a period, assume it's a static file request, in which
                        // case we'll only try to serve an exact match, rather than falling back on index.html.
                        // We must include the last path segment, not the whole path, because URLs with periods
                        // earlier in the path are common for cascaded IDs in Blazor Server apps.
                        var appRelativePathRef = appRelativePath[endOfPath..];
                        var lastSlashPos = appRelativePathRef.LastIndexOf('/');
                        // Example: "/_framework/blazor.webview.js" has its last '.' after its last
                        // '/', so it counts as a static file with no fallback; "/counter" has no
                        // '.', so an unknown route is answered with index.html and Blazor's router
                        // handles it.
                        var isProbablyStaticFileRequest = appRelativePathRef.LastIndexOf('.') > lastSlashPos;
                        allowFallbackOnHostPage = !isProbablyStaticFileRequest;
                    }

                    // Searched in the full uri; the query is removed only after the fallback
                    // decision, so the manager matches on the path alone.
                    var endOfPathIndex = uri.IndexOf('?');
                    // Remove query string if present
                    if (endOfPathIndex != -1)
                    {
                        uri = uri[..endOfPathIndex];
                    }

                    // It's a framework file request or an asset file request.
                    if (_webviewManager.TryGetResponseContent(
                        uri.ToString(),
                        allowFallbackOnHostPage,
                        out var statusCode,
                        out var statusMessage,
                        out var content,
                        out var headers))
                    {
                        // A missing Content-Type leaves contentType null, which yields an empty
                        // header value.
                        headers.TryGetValue("Content-Type", out var contentType);
                        e.Response = WebView.Environment.CreateWebResourceResponse(
                            content, statusCode, statusMessage, $"Content-Type: {contentType}");
                    }
                }
            };

            // Loads the host page at the app base URI once the handlers are attached, so its first
            // request is already intercepted.
            _webviewManager.Navigate("/");
            base.OnWebViewInitialized();
        }

        /// <summary>
        /// Because the override is async, base.OnClosed runs only after the manager's disposal
        /// completes.
        /// </summary>
        protected async override void OnClosed(EventArgs e)
        {
            await _webviewManager.DisposeAsync();
            
            base.OnClosed(e);
        }

        private class LanternWebViewManager : WebViewManager
        {
            public const string AppScheme = "http";

            public static readonly Uri AppBaseUri = new($"{AppScheme}://localhost/");
            public static readonly string AppBaseUrlString = $"{AppScheme}://localhost/";

            private const string HostPage = "index.html";

            private readonly LanternBlazorWindow _window;

            /// <summary>
            /// GetRequiredService throws if no IFileProvider was registered, as UseBlazorWebView
            /// does; the root component is added at the given selector with no parameters.
            /// </summary>
            public LanternWebViewManager(LanternBlazorWindow window, IServiceProvider provider, Type compoentType, string selector)
                : base(provider, new LanternDispatcher(), AppBaseUri, provider.GetRequiredService<IFileProvider>(), new JSComponentConfigurationStore(), HostPage)
            {
                _window = window;

                AddRootComponentAsync(compoentType, selector, ParameterView.Empty);
                
                Navigate("/");
            }

            /// <summary>
            /// Hides the protected base method with new so the enclosing window can call it while
            /// handling resource requests.
            /// </summary>
            internal new bool TryGetResponseContent(
                string uri,
                bool allowFallbackOnHostPage,
                out int statusCode,
                out string statusMessage,
                out Stream content,
                out IDictionary<string, string> headers)
            {
                return base.TryGetResponseContent(uri, allowFallbackOnHostPage, out statusCode, out statusMessage, out content, out headers);
            }
            internal void ReceiveMessage(string message)
            {
                // Every message is attributed to the app base URI as its source.
                base.MessageReceived(AppBaseUri, message);
            }
            protected override void NavigateCore(Uri absoluteUri)
            {
                // Once the window's close token is cancelled, navigations and outgoing messages
                // are dropped instead of reaching a WebView whose window has closed.
                if (_window.WindowClosed.IsCancellationRequested)
                {
                    return;
                }
                _window.Navigate(absoluteUri.ToString());
            }

            protected override void SendMessage(string message)
            {
                if (_window.WindowClosed.IsCancellationRequested)
                {
                    return;
                }

                _window.WebView.PostWebMessageAsString(message);
            }
        }
    }
}
