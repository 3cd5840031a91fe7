/*
 * A small retry policy. Handle creates a builder for an exception type, with an optional filter.
 * WaitAndRetryAsync or Retry sets the retry count and returns the same builder, so the settings
 * are mutable state shared by every later ExecuteAsync call on it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Welrevel.Utils
{
    public static class Policy
    {
        public static PolicyBuilder<TException> Handle<TException>(Func<TException, bool> predicate = null)
            where TException : Exception
        {
            return new PolicyBuilder<TException>(predicate);
        }

        public class PolicyBuilder<TException>
            where TException : Exception
        {
            private readonly Func<TException, bool> predicate;
            private int _retryCount;
            private Func<int, TimeSpan> _sleepDurationProvider;

            public PolicyBuilder(Func<TException, bool> predicate = null)
            {
                this.predicate = predicate;
            }

            public PolicyBuilder<TException> WaitAndRetryAsync(int retryCount, Func<int, TimeSpan> sleepDurationProvider)
            {
                // A negative count is raised to 0, so the action runs exactly once.
                _retryCount = retryCount;

                if (_retryCount < 0)
                    _retryCount = 0;

                _sleepDurationProvider = sleepDurationProvider;
                return this;
            }

            public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> action, CancellationToken cancellationToken = default)
            {
                // The action is called up to retryCount + 1 times. With retryCount 2, failures on
                // attempts 1 and 2 wait for provider(1) and provider(2). A failure on attempt 3
                // fails the filter and propagates.
                for (var attempt = 1; ; attempt++)
                {
                    try
                    {
                        return await action().ConfigureAwait(false);
                    }
                    catch (TException ex) when (attempt <= _retryCount && (predicate == null || predicate(ex)))
                    {
                        // The token only cancels the wait between attempts, not the action. A
                        // cancellation during Task.Delay ends the loop with its exception.
                        if (_sleepDurationProvider != null)
                            await Task.Delay(_sleepDurationProvider(attempt), cancellationToken).ConfigureAwait(false);
                    }
                }
            }

            public PolicyBuilder<TException> Retry(int retryCount)
            {
                // Keeps any sleep provider set earlier, so a retry count set this way still waits
                // if a provider is already present.
                _retryCount = retryCount;

                if (_retryCount < 0)
                    _retryCount = 0;

                return this;
            }
        }
    }
}
