namespace Welrevel.Extensions;

/// <summary>
/// Folds a burst of calls into one: the latest action of a burst runs once the interval has passed. With
/// executeImmediateAfterIdle the first call after a quiet interval runs at once. Actions run on the caller's
/// thread or on a timer thread.
/// </summary>
public sealed class RateLimiter : IDisposable
{
    private readonly int _milliseconds;
    private readonly bool _executeImmediateAfterIdle;
    private readonly Lock _lock = new();
    private readonly Timer _timer;
    private Action? _pending;
    private bool _scheduled;
    private bool _disposed;
    private long _lastRun;

    private RateLimiter(int milliseconds, bool executeImmediateAfterIdle)
    {
        _milliseconds = milliseconds;
        _executeImmediateAfterIdle = executeImmediateAfterIdle;
        _lastRun = Environment.TickCount64 - milliseconds;
        _timer = new Timer(_ => Flush());
    }

    public static RateLimiter Debounce(int milliseconds, bool executeImmediateAfterIdle = true)
        => new(milliseconds, executeImmediateAfterIdle);

    public void Invoke(Action action)
    {
        lock (_lock)
        {
            if (_disposed)
                return;
            if (_scheduled || !_executeImmediateAfterIdle || Environment.TickCount64 - _lastRun < _milliseconds)
            {
                _pending = action;
                if (!_scheduled)
                {
                    _scheduled = true;
                    _timer.Change(_milliseconds, Timeout.Infinite);
                }
                return;
            }
            _lastRun = Environment.TickCount64;
        }
        action();
    }

    private void Flush()
    {
        Action? action;
        lock (_lock)
        {
            action = _pending;
            _pending = null;
            _scheduled = false;
            if (_disposed || action is null)
                return;
            _lastRun = Environment.TickCount64;
        }
        action();
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _disposed = true;
            _pending = null;
        }
        _timer.Dispose();
    }
}
