using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework;

/// <summary>
/// A user, page or group on a platform as the screens show it: name, user name, avatar and a link
/// to its profile.
/// </summary>
public interface ISocialTarget
{
    long Id { get; }

    string? Name { get; }

    string? Username { get; }

    string? AvatarUrl { get; }

    string? GetProfileUrl(SocialPlatformId platformId);
}
