namespace Norvilio.Omni;

/// <summary>
/// An official-API account the user authorized in Omni; a matrix account links one by its OmniId.
/// The Omni client supplies the accounts and how their insights are fetched.
/// </summary>
public abstract class OmniAccount
{
    /// <summary>Whether the account's authorization of the official API still holds.</summary>
    public bool IsAuthorized { get; set; }

    /// <summary>
    /// Fetches the account's insights again; <paramref name="force"/> skips a recent copy.
    /// </summary>
    public abstract Task RefreshInsightAsync(bool force);
}
