namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// A user found by a search, with the post that found them when the search was over posts.
/// </summary>
public class UnofficialSearchResultItem
{
    public required UnofficialUserInfo User { get; set; }

    public UnofficialPostInfo? Post { get; set; }
}
