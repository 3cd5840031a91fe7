using System.Diagnostics.CodeAnalysis;

namespace Norvilio.SocialSdk.Unofficial;

internal static class WebUtils
{
    /// <summary>
    /// Returns the first parameter whose name matches case-sensitively. The value is still
    /// percent-encoded, since Uri.Query keeps escapes. "a=1&amp;a=2" gives "1", and a bare "a" with
    /// no '=' never matches.
    /// </summary>
    public static bool TryGetQueryParameter(this Uri uri, string parameterName, [NotNullWhen(true)] out string? value)
    {
        var queryString = uri.Query;
        if (string.IsNullOrWhiteSpace(queryString))
        {
            value = null;
            return false;
        }

        if (queryString[0] == '?')
        {
            queryString = queryString[1..];
        }

        var parameters = queryString.Split('&', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (var parameter in parameters)
        {
            var dividerIndex = parameter.IndexOf('=');
            if (dividerIndex > 0)
            {
                if (parameter[..dividerIndex].Trim() == parameterName)
                {
                    value = parameter[(dividerIndex + 1)..].Trim();
                    return true;
                }
            }
        }

        value = null;
        return false;
    }


    public static Dictionary<string, string?> ParseQueryString(string url)
    {
        url = new Uri(url).Query;
        if (Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
        {
            var index = url.IndexOf('?');
            url = url[(index + 1)..];
        }
        else if (url.StartsWith('?'))
        {
            url = url[1..];
        }

        var parameters = new Dictionary<string, string?>();
        foreach (var parameter in url.Split('&', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var dividerIndex = parameter.IndexOf('=');
            if (dividerIndex > 0)
            {
                parameters.TryAdd(parameter[..dividerIndex].Trim(), parameter[(dividerIndex + 1)..].Trim());
            }
            else
            {
                parameters.TryAdd(parameter.Trim(), null);
            }
        }

        return parameters;
    }


    /// <summary>
    /// Cookie names are trimmed and compared case-sensitively. The first match wins, and its value
    /// is returned without unescaping. For example, "a=1; ct0=xyz" with key "ct0" gives "xyz".
    /// </summary>
    public static bool TryGerCookieValue(string? cookies, string key, [NotNullWhen(true)] out string? value)
    {
        value = null;
        if (string.IsNullOrWhiteSpace(cookies))
        {
            return false;
        }

        foreach (var parameter in cookies.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var dividerIndex = parameter.IndexOf('=');
            // A pair starting with '=' has an empty name and is skipped.
            if (dividerIndex > 0 && parameter[..dividerIndex].Trim() == key)
            {
                value = parameter[(dividerIndex + 1)..].Trim();
                return true;
            }
        }

        return false;
    }
}
