namespace Norvilio.SocialSdk.Unofficial;

public class UnofficialApiSearchOptions
{
    public required string SearchTerm { get; set; }
}
