namespace Norvilio.MatrixFramework;

/// <summary>
/// What an account is picked for: collecting data or touching (reaching) contacts.
/// </summary>
public enum MatrixAccountUseScenario
{
    Collect = 0,
    Collection = Collect,
    Touch = 1,
    Connection = Touch,
}
