namespace Norvilio.SocialSdk;

/// <summary>
/// An account on a social platform that a notice (<c>SocialEventMessage</c>) is about.
/// </summary>
public interface ISocialAccount
{
}
