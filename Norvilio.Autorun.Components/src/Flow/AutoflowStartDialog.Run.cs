using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.Autorun.Components.Flow;

/// <summary>
/// The backlog the start dialogs offer (contacts and groups), counted in the flow's database.
/// </summary>
internal static class AutoflowBacklog
{
    public static async Task<(int FilterPending, int Import, int InterceptPending, int InterceptRepeat, int ConsumerPending, int ConsumerImport, int TouchPending)> CountAsync(Autoflow flow)
    {
        await using var db = flow.CreateEventDbContext();
        var business = db.BusinessFilterStates.AsNoTracking();
        var consumers = db.ConsumerFilterStates.AsNoTracking();
        IQueryable<ContactFilterStateEntity> touch = flow.BusinessScope.BusinessType == MatrixFramework.Business.BusinessType.B2C ? consumers : business;
        return (await business.CountAsync(x => x.FilterStatus == FilterStatus.None && x.ImportTaskId == null),
            await business.CountAsync(x => x.FilterStatus == FilterStatus.None && x.ImportTaskId != null),
            await business.CountAsync(x => x.FilterStatus == FilterStatus.Allow && x.InterceptExecuteCount == 0),
            await business.CountAsync(x => x.FilterStatus == FilterStatus.Allow && x.InterceptExecuteCount > 0),
            await consumers.CountAsync(x => x.FilterStatus == FilterStatus.None && x.ImportTaskId == null),
            await consumers.CountAsync(x => x.FilterStatus == FilterStatus.None && x.ImportTaskId != null),
            await touch.CountAsync(x => x.FilterStatus == FilterStatus.Allow && x.TouchExecuteCount == 0));
    }

    public static async Task<(int FilterPending, int Import, int InterceptPending, int InterceptRepeat)> CountGroupsAsync(Autoflow flow)
    {
        await using var db = flow.CreateEventDbContext();
        var groups = db.GroupFilterStates.AsNoTracking();
        return (await groups.CountAsync(x => x.FilterStatus == FilterStatus.None && x.ImportTaskId == null),
            await groups.CountAsync(x => x.FilterStatus == FilterStatus.None && x.ImportTaskId != null),
            await groups.CountAsync(flow.GroupInterceptDue(true, false)),
            await groups.CountAsync(flow.GroupInterceptDue(false, true)));
    }
}

public partial class AutoflowStartB2BDialog
{
    [Inject] private MatrixTaskScheduler Scheduler { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        Flow = Content.Flow;
        StartParameters = Content.StartParameters ?? AutoflowStartParameters.Create(Flow.PlatformSupports);
        var counts = await AutoflowBacklog.CountAsync(Flow);
        (BusinessFilterPendingCount, BusinessImportCount, BusinessInterceptPendingCount, BusinessInterceptRepeatCount, _, _, TouchPendingCount) = counts;
        (GroupFilterPendingCount, GroupImportCount, GroupInterceptPendingCount, GroupInterceptRepeatCount) = await AutoflowBacklog.CountGroupsAsync(Flow);
        Loading = false;
    }

    /// <summary>
    /// Starts the run, or in edit mode (a scheduled flow) hands the parameters back.
    /// </summary>
    private async Task Confirm()
    {
        _starting = true;
        if (!Content.IsEditMode)
            Flow.Start(Scheduler, StartParameters);
        await DialogInstance.CloseAsync(StartParameters);
    }
}

public partial class AutoflowStartB2CDialog
{
    [Inject] private MatrixTaskScheduler Scheduler { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        Flow = Content.Flow;
        StartParameters = Content.StartParameters ?? AutoflowStartParameters.Create(Flow.PlatformSupports);
        var counts = await AutoflowBacklog.CountAsync(Flow);
        (BusinessFilterPendingCount, BusinessImportCount, BusinessInterceptPendingCount, _, ConsumerFilterPendingCount, ConsumerImportCount, ContactTouchPendingCount) = counts;
        (GroupFilterPendingCount, GroupImportCount, GroupInterceptPendingCount, _) = await AutoflowBacklog.CountGroupsAsync(Flow);
        Loading = false;
    }

    private async Task Confirm()
    {
        _starting = true;
        if (!Content.IsEditMode)
            Flow.Start(Scheduler, StartParameters);
        await DialogInstance.CloseAsync(StartParameters);
    }
}
