/*
 * Schedules publish requests, returning an OmniApiId, and cancels by post id with a delete flag.
 */
namespace Norvilio.Omni.Services;

public interface IOmniPostScheduler
{
    Task<OmniApiId> ScheduleAsync(OmniApiPostPublishRequest request, CancellationToken cancellationToken);

    Task CancelAsync(long postId, bool delete, CancellationToken cancellationToken = default);
}
