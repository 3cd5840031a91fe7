namespace Norvilio.MatrixFramework;

/// <summary>
/// How fast the pool runs. Idle (unattended) doubles the intervals and stops the live UI
/// refresh; the code checks that as Server or None.
/// </summary>
public enum RunMode
{
    Normal = 0,
    Idle = 1,
    Server = Idle,
    None = Idle,
    Safety = 2,
    Fast = 3,
    Dangerous = 4,
}
