namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// A tick every second for the flow screens that refresh on their own (e.g. lockouts that end).
/// </summary>
public static class BackgroundTickProvider
{
    private static readonly Timer Timer = new(_ => OnTick?.Invoke(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

    public static event Action? OnTick;
}
