namespace Norvilio.MatrixFramework;

/// <summary>
/// An account's weight level. The account filters name nine levels; the risk-limit tabs name six
/// of them by other names, pointed at the levels in the same order.
/// </summary>
public enum MatrixAccountWeightLevel
{
    Unknown = 0,
    Low = 1,
    Nick = Low,
    Medium = 2,
    Idle = Medium,
    High = 3,
    Backup = High,
    Core = 4,
    Mute = Core,
    Trusted = 5,
    Curfew = Trusted,
    Verified = 6,
    Rest = Verified,
    Legacy = 7,
    Excellent = 8,
}
