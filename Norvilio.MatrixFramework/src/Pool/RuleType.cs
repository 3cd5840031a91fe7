namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// Which account list of a use scenario is meant: the allowed accounts, or (when all accounts are
/// used) the excluded ones.
/// </summary>
public enum RuleType
{
    Allow,
    Deny,
}
