namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// Whether a flow runs. A flow is Off when the program starts.
/// </summary>
public enum AutoflowStatus
{
    Off,
    Active,
    Stopping,
    Ready = Off,
}
