/*
 * Displays one scheduled publishing task as a card and opens a modal editor for it. On
 * initialization it copies the task's business scope into a field and calls Watch on the task with
 * cascading change tracking; Open then shows ScheduledPublishTaskDialog for that task.
 */
using Norvilio.MatrixFramework.Posting.Schedule;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Schedule;

public partial class ScheduledPublishTaskCard : StateComponentBase
{
    [Parameter]
    public PostingScheduledTask Task { get; set; }

    Norvilio.MatrixFramework.Business.BusinessScope Business;

    protected override void OnInitialized()
    {
        Business = Task.BusinessScope;
        Watch(Task, ChangeTrackingScope.Cascading);
    }

    [Inject]
    IDialogService DialogService { get; set; }

    [Inject]
    IStringLocalizer Localizer { get; set; }

    Task Open() => DialogService.ShowDialogAsync<ScheduledPublishTaskDialog>(ConfigureDialog);

    private void ConfigureDialog(DialogOptions options)
    {
        options.Header.Title = "修改发布计划";
        options.Modal = true;
        options.Width = "850px";

        // The key "Content" must match the dialog's Content parameter, so the dialog edits this
        // same task object.
        options.Parameters.Add("Content", Task);
    }


}
