/*
 * Wraps a task so that awaiting the wrapper does not throw when the task faults or is canceled.
 */
using System.Threading.Tasks;

namespace System.Threading.Tasks
{
    public static class TaskExtensions
    {
        public static Task<T> IgnoreException<T>(this Task<T> task)
        {
            return task.ContinueWith(t =>
            {
                // A faulted or canceled task yields default(T) instead of rethrowing its
                // exception.
                if (!t.IsCompletedSuccessfully)
                    return default;

                return t.Result;
            });
        }

        public static Task IgnoreException(this Task task)
        {
            // The empty continuation completes successfully whatever the outcome of the first
            // task.
            return task.ContinueWith(t => { });
        }
    }
}
