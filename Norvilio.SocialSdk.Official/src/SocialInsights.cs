namespace Norvilio.SocialSdk;

/// <summary>
/// The counts a platform's official API reports, for its users or for their posts.
/// </summary>
[Flags]
public enum SocialInsights
{
    None = 0,
    PostViews = 1,
    UserFollowers = 2,
    PostLikes = 4,
    PostComments = 8,
    PostShares = 16,
    PostSaves = 32,
}
