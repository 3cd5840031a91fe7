// Stands in for Microsoft.Extensions.Logging.EventLog (the Windows Event Log, which throws
// PlatformNotSupportedException elsewhere): each entry is written to stderr.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging.EventLog;

namespace Microsoft.Extensions.Logging.EventLog
{
    public class EventLogLoggerProvider : ILoggerProvider
    {
        public ILogger CreateLogger(string categoryName) => new EventLogLogger(categoryName);

        public void Dispose() { }

        private sealed class EventLogLogger(string category) : ILogger
        {
            public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            {
                if (IsEnabled(logLevel))
                {
                    Console.Error.WriteLine($"{logLevel}: {category}[{eventId.Id}]: {formatter(state, exception)}{(exception is null ? "" : Environment.NewLine + exception)}");
                }
            }
        }
    }
}

namespace Microsoft.Extensions.Logging
{
    public static class EventLoggerFactoryExtensions
    {
        public static ILoggingBuilder AddEventLog(this ILoggingBuilder builder)
        {
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, EventLogLoggerProvider>());
            return builder;
        }
    }
}
