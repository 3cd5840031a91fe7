namespace Norvilio.SocialSdk.Unofficial.TikTok;

internal class TikTokDomains
{
    /// <summary>
    /// Maps a data-center code to its API host. Unlisted codes fall back to the same host as
    /// "alisg".
    /// </summary>
    public static string GetApiDomain(string idc)
    {
        return idc switch
        {
            "useast5" => "api16-normal-useast5.tiktokv.us",
            "useast8" => "api16-normal-useast8.tiktokv.us",
            "useast2a" => "api16-normal-c-useast2a.tiktokv.com",
            "alisg" => "api16-normal-c-alisg.tiktokv.com",
            "maliva" => "api16-normal-alisg.tiktokv.com",
            "no1a" => "api16-normal-no1a.tiktokv.eu",
            _ => "api16-normal-c-alisg.tiktokv.com",
        };
    }

    /// <summary>
    /// Maps the same codes to a websocket host. Unlisted codes fall back to frontier.tiktokv.com.
    /// </summary>
    public static string GetWssDomain(string idc)
    {
        return idc switch
        {
            "useast5" => "frontier.tiktokv.us",
            "useast8" => "frontier.tiktokv.us",
            "useast2a" => "frontier.tiktokv.eu",
            "no1a" => "frontier.tiktokv.eu",
            "alisg" => "frontier.tiktokv.com",
            "maliva" => "frontier.tiktokv.com",
            _ => "frontier.tiktokv.com",
        };
    }
}
