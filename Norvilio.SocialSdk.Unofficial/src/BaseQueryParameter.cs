using System.Reflection;

namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// Query parameters as public string properties, named as the platform names them.
/// </summary>
internal class BaseQueryParameter
{
    /// <summary>
    /// "name=value" pairs joined by '&amp;', values as they are (escaping is the caller's).
    /// </summary>
    public string ToQueryString(bool skipNull)
    {
        return string.Join('&', GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(property => (property.Name, Value: property.GetValue(this)))
            .Where(parameter => !skipNull || parameter.Value is not null)
            .Select(parameter => $"{parameter.Name}={parameter.Value}"));
    }
}
