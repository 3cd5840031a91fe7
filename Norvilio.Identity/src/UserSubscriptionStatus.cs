/*
 * Order matters: GetSubscriptions sorts descending by these values, listing Lifetime first.
 */
namespace Norvilio.Identity;

public enum UserSubscriptionStatus : byte
{
    NotSubscribed,
    Trialed,
    Expired,
    Subscribed,
    Lifetime
}
