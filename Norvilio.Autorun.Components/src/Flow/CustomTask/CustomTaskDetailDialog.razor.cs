/*
 * Backs a dialog that lists one custom task's targets in a Fluent UI data grid and can delete that
 * task. The grid's provider opens a fresh event database context on each request, reads the
 * targets whose TaskId matches Content.Task without change tracking, and returns them sorted by
 * Id. Delete removes the task through the flow and then closes the dialog with true.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow.CustomTask;
public partial class CustomTaskDetailDialog
{
    private FluentDataGrid<CustomTaskTargetItem>? DataGrid;

    [Parameter]
    public CustomTaskDetailDialogOptions Content { get; set; } = null!;

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; } = null!;

    public sealed class CustomTaskDetailDialogOptions
    {
        public required Autoflow Flow { get; set; }
        public required CustomTaskView.CustomTaskItem Task { get; set; }
    }

    private GridItemsProvider<CustomTaskTargetItem>? ItemsProvider;

    protected override void OnInitialized()
    {
        // Each time the grid asks for data it gets the whole filtered list as one result; the
        // request's start index and count are not used.
        this.ItemsProvider = async req =>
        {
            using var context = this.Content.Flow.CreateEventDbContext();
            var items = await context.CustomTaskTargets.AsNoTracking().Where(x => x.TaskId == Content.Task.Id).Select(x => new CustomTaskTargetItem
            {
                Id = x.Id,
                TargetId = x.TargetId,
                Username = x.Username,
                Status = x.Status,
            }).OrderBy(x => x.Id).ToListAsync(req.CancellationToken);
            return GridItemsProviderResult.From(items, items.Count);
        };
    }

    private async Task Delete()
    {
        await Content.Flow.DeleteCustomTaskAsync(Content.Task.Id);
        // This runs only after the delete finishes, so a delete that throws leaves the dialog
        // open.
        await DialogInstance.CloseAsync(true);
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    private class CustomTaskTargetItem
    {
        public long Id { get; set; }
        public AutoflowCustomTaskStatus Status { get; set; }
        public long TargetId { get; set; }
        public string? Username { get; set; }
    }
}
