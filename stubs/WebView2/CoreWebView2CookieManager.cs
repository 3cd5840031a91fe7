// Stands in for Microsoft.Web.WebView2.Core.CoreWebView2CookieManager and CoreWebView2Cookie of the WebView2 runtime:
// the cookies of the page's chromium profile, read and set through PuppeteerSharp.
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.Core;

public class CoreWebView2Cookie
{
    internal CoreWebView2Cookie(string name, string value, string domain, string path)
    {
        Name = name;
        Value = value;
        Domain = domain;
        Path = path;
    }

    public string Name { get; }
    public string Value { get; set; }
    public string Domain { get; }
    public string Path { get; }
    /// <summary>Default for a session cookie.</summary>
    public DateTime Expires { get; set; }
    public bool IsHttpOnly { get; set; }
    public bool IsSecure { get; set; }
    public bool IsSession => Expires == default;
}

public class CoreWebView2CookieManager
{
    private readonly IPage _page;

    internal CoreWebView2CookieManager(IPage page) => _page = page;

    public CoreWebView2Cookie CreateCookie(string name, string value, string domain, string path) => new(name, value, domain, path);

    /// <summary>The cookies sent to <paramref name="uri"/>; with an empty uri every cookie of the profile.</summary>
    public async Task<List<CoreWebView2Cookie>> GetCookiesAsync(string? uri)
    {
        var cookies = string.IsNullOrEmpty(uri) ? await _page.Browser.GetCookiesAsync() : await _page.GetCookiesAsync(uri);
        return cookies.Select(c => new CoreWebView2Cookie(c.Name, c.Value, c.Domain, c.Path)
        {
            Expires = c.Session == true || c.Expires is null or <= 0 ? default : DateTime.UnixEpoch.AddSeconds(c.Expires.Value),
            IsHttpOnly = c.HttpOnly == true,
            IsSecure = c.Secure == true,
        }).ToList();
    }

    public void AddOrUpdateCookie(CoreWebView2Cookie cookie) => _ = _page.SetCookieAsync(new CookieParam
    {
        Name = cookie.Name,
        Value = cookie.Value,
        Domain = cookie.Domain,
        Path = cookie.Path,
        Expires = cookie.IsSession ? null : (cookie.Expires - DateTime.UnixEpoch).TotalSeconds,
        HttpOnly = cookie.IsHttpOnly,
        Secure = cookie.IsSecure,
    });
}
