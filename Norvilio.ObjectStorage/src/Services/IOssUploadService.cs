/*
 * Starts an upload, returning its id and an optional URL, or cancels an upload by id.
 */
namespace Norvilio.ObjectStorage.Services;

public interface IOssUploadService
{
    Task<OssApiUploadInitResult> UploadInitAsync(OssApiUploadInitRequest init, CancellationToken cancellationToken = default);
    
    Task CancelAsync(Guid uploadId, CancellationToken cancellationToken = default);
}
