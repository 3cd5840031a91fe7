/*
 * One platform's subscription row: expiry in Unix seconds (0 for lifetime or none), status and
 * availability.
 */
using Norvilio.SocialSdk;

namespace Norvilio.Identity;

public class UserSubscriptionItem
{
    public required SocialPlatform Platform { get; init; }

    public required long ExpiredAt { get; init; }

    public required UserSubscriptionStatus Status { get; init; }

    public required bool Avaiable { get; init; }
}
