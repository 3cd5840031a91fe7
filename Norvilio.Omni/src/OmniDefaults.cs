/*
 * Shared compile-time size and count limits; the two upload limits work out to 209,715,200 and
 * 8,388,608 bytes.
 */
namespace Norvilio.Omni;

public static class OmniDefaults
{
    public const long FileUploadMaxVideoSize = 200L * 1024 * 1024;
    public const long FileUploadMaxImageSize = 8 * 1024 * 1024;
    public const long MaxResourceCount = 100;
    public const long DefaultAccountLimit = 50;
    public const long DefaultPostPreDayLimit = 150;
    public const int DefaultPostFetchPreDayLimit = 20;
}
