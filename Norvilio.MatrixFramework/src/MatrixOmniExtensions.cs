using System.Collections.Generic;
using Norvilio.Omni;

namespace Norvilio.MatrixFramework;

/// <summary>
/// Extensions for binding Omni instances to MatrixFramework state and accounts
/// </summary>
public static class MatrixOmniExtensions
{
    /// <summary>
    /// Property name in MatrixState.Properties for OmniState
    /// </summary>
    public const string OmniPropertyName = "omni";

    /// <summary>
    /// The direct cast throws if the slot holds a value that is not an OmniState, so SetOmniState
    /// must run before this is read.
    /// </summary>
    extension(MatrixState state)
    {
        /// <summary>
        /// Get the OmniState from MatrixState (type-safe)
        /// </summary>
        public OmniState OmniState => (OmniState)state.Properties[OmniPropertyName];
    }

    /// <summary>
    /// Set the OmniState in MatrixState
    /// </summary>
    /// <param name="state">The MatrixState instance</param>
    /// <param name="omniState">The OmniState instance to set</param>
    public static void SetOmniState(this MatrixState state, OmniState omniState)
    {
        state.Properties[OmniPropertyName] = omniState;
    }

    /// <summary>
    /// Get the OmniAccount from MatrixAccount (resolved from cache)
    /// </summary>
    /// <param name="account">The MatrixAccount instance</param>
    /// <returns>The cached OmniAccount instance or null</returns>
    public static OmniAccount? GetOmniAccount(this MatrixAccount account)
    {
        // An OmniId of zero returns null even when an OmniAccount is still stored under the
        // property slot.
        if (account.OmniId == 0)
            return null;

        if (account.Properties.TryGetValue(OmniPropertyName, out var omniAccount))
            return (OmniAccount)omniAccount;

        return null;
    }

    /// <summary>
    /// Reads the user's Omni accounts again and binds each matrix account to its own: the one its
    /// OmniId names, else the one of its platform with its raw id, which it is then linked to.
    /// </summary>
    public static async Task RefreshOmniAccountsAsync(this MatrixState state, CancellationToken cancellationToken = default)
    {
        var omni = state.OmniState;
        await omni.LoadAccountsAsync(cancellationToken).ConfigureAwait(false);
        foreach (var account in state.Accounts)
        {
            var omniAccount = omni.Accounts.FirstOrDefault(x => account.OmniId != 0
                ? x.Id == account.OmniId
                : x.Platform.Id.ToString() == account.Platform.Id.ToString() && x.RawId == account.RawId);
            if (omniAccount is not null && account.OmniId == 0)
                await state.UpdateAsync(account, x => x.OmniId = omniAccount.Id, cancellationToken).ConfigureAwait(false);
            account.SetOmniAccount(omniAccount);
        }
    }

    /// <summary>
    /// Set the OmniAccount in MatrixAccount properties
    /// </summary>
    /// <param name="account">The MatrixAccount instance</param>
    /// <param name="omniAccount">The OmniAccount instance to set (null to clear)</param>
    public static void SetOmniAccount(this MatrixAccount account, OmniAccount? omniAccount)
    {
        var properties = account.Properties;
        
        // Null removes the entry instead of storing null, so the slot is absent and
        // GetOmniAccount's lookup misses.
        if (omniAccount is null)
            properties.Remove(OmniPropertyName);
        else
            properties[OmniPropertyName] = omniAccount;
    }
}
