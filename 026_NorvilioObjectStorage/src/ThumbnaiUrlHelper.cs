namespace Norvilio.ObjectStorage
{
    public static class ThumbnaiUrlHelper
    {
        private const string Host = "cdn.example";

        public static string GetProfileAvatar(Guid tenantId, long accountId) =>
            $"https://{Host}/{tenantId}/avatar/{accountId}/profile.jpg";
        public static string GetProfileAvatar(Guid tenantId, long accountId, string channelId) =>
            $"https://{Host}/{tenantId}/avatar/{accountId}/{channelId}.jpg";
        public static string GetChatAvatar(Guid tenantId, long accountId, string chatId) =>
            $"https://{Host}/{tenantId}/avatar/{accountId}/chat/{chatId}.jpg";
        public static string GetThumbnailUrl(Guid tenantId, long resourceId) =>
            $"https://{Host}/{tenantId}/thumb/{resourceId}.jpg";
        public static string GetPublicThumbnailUrl(long resourceId) =>
            $"https://{Host}/public/thumb/{resourceId}.jpg";

        public static string GetResourceUrl(Guid tenantId, string hash) =>
            $"https://{Host}/{tenantId}/media/{hash}";
        public static string GetPublicResourceUrl(string hash) =>
            $"https://cdn.example/public/media/{hash}";
    }
}
