namespace Norvilio.SocialSdk;

/// <summary>
/// A platform account that an event message (SocialEventMessage) is about.
/// </summary>
public interface ISocialAccount
{
}
