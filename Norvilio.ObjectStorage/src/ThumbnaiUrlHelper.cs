/*
 * Builds CDN URLs for avatars, thumbnails and media by joining the static BaseAddress with
 * tenant-scoped or public path segments. Each method reads BaseAddress when called, so changing it
 * affects every URL built afterwards.
 */
namespace Norvilio.ObjectStorage
{
    public static class ThumbnaiUrlHelper
    {
        /// <summary>
        /// The CDN (scheme and host).
        /// </summary>
        public static string BaseAddress { get; set; } = "https://cdn.example";

        public static string GetProfileAvatar(Guid tenantId, long accountId) =>
            $"{BaseAddress}/{tenantId}/avatar/{accountId}/profile.jpg";
        /// <summary>
        /// The channelId names the file, e.g. channelId "abc" gives
        /// ".../avatar/{accountId}/abc.jpg", separate from the default profile.jpg.
        /// </summary>
        public static string GetProfileAvatar(Guid tenantId, long accountId, string channelId) =>
            $"{BaseAddress}/{tenantId}/avatar/{accountId}/{channelId}.jpg";
        public static string GetChatAvatar(Guid tenantId, long accountId, string chatId) =>
            $"{BaseAddress}/{tenantId}/avatar/{accountId}/chat/{chatId}.jpg";
        public static string GetThumbnailUrl(Guid tenantId, long resourceId) =>
            $"{BaseAddress}/{tenantId}/thumb/{resourceId}.jpg";
        public static string GetPublicThumbnailUrl(long resourceId) =>
            $"{BaseAddress}/public/thumb/{resourceId}.jpg";

        /// <summary>
        /// The hash is inserted unescaped and without an extension, so it must already be a valid
        /// path segment.
        /// </summary>
        public static string GetResourceUrl(Guid tenantId, string hash) =>
            $"{BaseAddress}/{tenantId}/media/{hash}";
        public static string GetPublicResourceUrl(string hash) =>
            $"{BaseAddress}/public/media/{hash}";
    }
}
