/*
 * Builds share, privacy and terms links from brand data, using a fixed fallback host when the
 * domain is null. In a browser, privacy and terms links become relative paths unless the brand is
 * an agent with a domain.
 */
namespace Norvilio.Identity;

public static class BrandInfoExtensions
{
    public static string GetShareUrl(this AuthState state)
    {
        return $"https://{state.Brand.Domain ?? "default-brand.example"}/s/{state.User.ShareCode}";
    }
    public static string GetPrivacyUrl(this BrandInfo brand)
    {
        if(OperatingSystem.IsBrowser())
        {
            if(brand?.Domain == null || !brand.IsAgent)
            {
                return $"/privacy";
            }
        }
        // Reached outside a browser, or in one for an agent brand with a domain; a null brand gets
        // the fallback host.
        return $"https://{brand?.Domain ?? "default-brand.example"}/privacy";
    }
    public static string GetTermsUrl(this BrandInfo brand)
    {
        if(OperatingSystem.IsBrowser())
        {
            if(brand?.Domain == null || !brand.IsAgent)
            {
                return $"/terms";
            }
        }
        return $"https://{brand?.Domain ?? "default-brand.example"}/terms";
    }
}
