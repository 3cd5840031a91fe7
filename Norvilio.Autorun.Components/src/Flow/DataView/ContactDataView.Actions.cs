using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components.Dialogs;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.DataView;

// The contact library's actions: tab counts, batch status, local filter, detail, export.
public partial class ContactDataView
{
    [Inject]
    private MatrixState Matrix { get; set; } = null!;

    private async Task UpdateCountAsync()
    {
        await using var db = Flow.CreateEventDbContext();
        var counts = ToC
            ? await db.ConsumerFilterStates.GroupBy(x => x.FilterStatus).Select(x => new { x.Key, Count = x.Count() }).ToListAsync()
            : await db.BusinessFilterStates.GroupBy(x => x.FilterStatus).Select(x => new { x.Key, Count = x.Count() }).ToListAsync();
        int Count(FilterStatus status) => counts.FirstOrDefault(x => x.Key == status)?.Count ?? 0;
        PendingCount = Count(FilterStatus.None);
        ReviewCount = Count(FilterStatus.Review);
        AllowCount = Count(FilterStatus.Allow);
        DenyCount = Count(FilterStatus.Deny);
        await InvokeAsync(StateHasChanged);
    }

    private async Task RefreshAsync()
    {
        if (DataGrid != null)
            await DataGrid.RefreshDataAsync(true);
        await UpdateCountAsync();
    }

    /// <summary>Batch-sets the status of the contacts the tab and the local filter show.</summary>
    private async Task Set()
    {
        var result = await DialogService.ShowDialogAsync<SetFilterStatusDialog>(options =>
        {
            options.Header.Title = "批量修改筛选状态";
            options.Modal = true;
            options.Width = "520px";
            options.Parameters.Add(nameof(SetFilterStatusDialog.Content), new SetFilterStatusDialog.SetFilterStatusDialogOptions
            {
                Flow = Flow, FilterStatus = FilterStatus, FilterOptions = LocalFilterOptions, Role = TargetRole,
                Count = Pagination.TotalItemCount ?? 0,
            });
        });
        if (!result.Cancelled)
            await RefreshAsync();
    }

    private async Task Filter()
    {
        var result = await DialogService.ShowDialogAsync<ContactFilterDialog>(options =>
        {
            options.Header.Title = "条件查询";
            options.Modal = true;
            options.Width = "800px";
            options.Parameters.Add(nameof(ContactFilterDialog.Content), new ContactFilterDialog.DataFilterDialogOptions
            {
                Flow = Flow, TargetRole = TargetRole, FilterOptions = LocalFilterOptions,
            });
        });
        if (!result.Cancelled && result.GetValue<ContactFilterOptions>() is { } filter)
        {
            LocalFilterOptions = filter;
            LocalFilterOptions.UpdateFilterProperties();
            await RefreshAsync();
        }
    }

    private async Task ResetFilter()
    {
        LocalFilterOptions.Reset();
        await RefreshAsync();
    }

    private async Task OnRowClick(SocialContact contact)
    {
        await DialogService.ShowDialogAsync<ContactDetailDialog>(options =>
        {
            options.Modal = true;
            options.Width = "640px";
            options.Parameters.Add(nameof(ContactDetailDialog.Content), new ContactDetailDialog.ContactDetailDialogOptions
            {
                Flow = Flow, ContactId = contact.Id, TargetRole = TargetRole, Contact = contact,
            });
        });
        await RefreshAsync();
    }

    /// <summary>Writes the contacts of the open tab to a CSV file in the exports folder.</summary>
    private Task Export() => DialogService.ExportAsync(Flow, Matrix.ExportDirectory, ToC ? "consumer" : "business",
        path => Flow.ExportContactsAsync(path, TargetRole, FilterStatus));
}
