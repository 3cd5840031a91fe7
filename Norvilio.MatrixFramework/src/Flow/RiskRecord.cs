namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// A lockout an account ran into, kept in the flow database.
/// </summary>
public class RiskRecord
{
    public int Id { get; set; }

    public long FlowId { get; set; }

    public Guid? AccountId { get; set; }

    public MatrixOperationType OperationType { get; set; }

    public LockoutReason LockReason { get; set; }

    public RiskSeverity Severity { get; set; }

    /// <summary>Unix seconds.</summary>
    public long LockoutAt { get; set; }

    /// <summary>Unix seconds.</summary>
    public long LockoutEndAt { get; set; }

    public bool IsUnlocked { get; set; }
}

public enum RiskSeverity
{
    Low,
    Medium,
    Suspicious,
    Fatal = Suspicious,
    High,
    Critical,
}
