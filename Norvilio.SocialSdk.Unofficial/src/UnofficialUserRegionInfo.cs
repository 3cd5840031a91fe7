namespace Norvilio.SocialSdk.Unofficial;

public class UnofficialUserRegionInfo
{
    /// <summary>
    /// One shared instance with both fields null. Its setters are public, so any change to it is
    /// seen by every holder.
    /// </summary>
    public static readonly UnofficialUserRegionInfo Empty = new UnofficialUserRegionInfo();
    public string? Language { get; set; }
    public string? Region { get; set; }
}
