using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Posting.Stores;
using Norvilio.SocialSdk.Automation;

namespace Norvilio.MatrixFramework.Automation;

/// <summary>
/// Publishes one post of a business from the account, with content picked now, and keeps a
/// record of the attempt, failed or not.
/// </summary>
public class SocialBrowserPublishPostTask(MatrixAccount account, BusinessScope business, PostPublishMode mode,
    bool useFileNameForText, bool disableComment, long scheduleTaskId) : SocialAccountBrowserTask(account)
{
    public override MatrixOperationType OperationType => MatrixOperationType.PublishPost;

    protected override async Task ExecuteAsync()
    {
        var record = new PostPublishRecord
        {
            AccountId = Account.Id,
            BusinessScopeId = business.Id,
            PublishMode = mode,
            ScheduleTaskId = scheduleTaskId,
        };
        try
        {
            var content = PostPublishContent.Pick(business, mode, useFileNameForText);
            record.TextContent = content.Text;
            var simulator = await OpenSimulatorAsync().ConfigureAwait(false);
            await simulator.PublishPostAsync(content.Text, content.Files, disableComment, Cancellation).ConfigureAwait(false);
            record.Success = true;
        }
        catch (Exception ex)
        {
            record.ErrorCode = ex switch
            {
                SimulateException simulate => simulate.Code,
                OperationCanceledException => SimulateErrorCode.UserCanceled,
                TimeoutException => SimulateErrorCode.Timeout,
                NotSupportedException => SimulateErrorCode.NotSupported,
                _ => SimulateErrorCode.Unknown,
            };
            record.ErrorMessage = ex.Message;
            throw;
        }
        finally
        {
            record.CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            await using var db = await Services.GetRequiredService<IDbContextFactory<PostingDbContext>>().CreateDbContextAsync().ConfigureAwait(false);
            await db.Database.EnsureCreatedAsync().ConfigureAwait(false);
            db.Records.Add(record);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
