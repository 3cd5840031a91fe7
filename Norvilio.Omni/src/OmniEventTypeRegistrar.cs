/*
 * Immutable event payloads for an account that was added, together with a state string, or for an
 * account that was removed.
 */
using Norvilio.Omni.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.Omni;

public sealed class OmniAccountAddedEvent(OmniAccount account, string state)
{
    public OmniAccount Account { get; } = account;
    public string State { get; } = state;
}

public sealed class OmniAccountRemovedEvent(OmniAccount account)
{
    public OmniAccount Account { get; } = account;
}
