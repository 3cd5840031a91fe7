using Norvilio.Autorun.Components.Publish;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Posting.Schedule;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using SourceGeneration.ChangeTracking;
using SourceGeneration.ActionDispatcher;
using System;
using System.Threading.Tasks;


namespace Norvilio.Autorun.Components.Schedule;

public partial class ScheduledPublishTaskDialog : ComponentBase
{
    ScheduleTaskBaseView BaseRef;

    [Parameter]
    public PostingScheduledTask Content { get; set; }

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; }

    [Inject]
    IDialogService DialogService { get; set; }

    [Inject]
    AutoflowManager FlowState { get; set; }

    [Inject]
    MatrixTaskScheduler Scheduler { get; set; }
    [Inject]
    IStringLocalizer Localizer { get; set; }

    BusinessScope SelectedBusiness;

    PostPublishParameters StartParameters;
    protected override void OnInitialized()
    {
        // Without a plan, every field keeps its default and Confirm stays disabled.
        if(Content is null)
        {
            return;
        }

        SelectedBusiness = Content.BusinessScope;
        StartParameters = Content.StartParameters;

        IsTaskDisabled = Content.IsDisabled;
        MaxDuration = Content.MaxDuration;
        MaxRandomDelay = Content.MaxRandomDelay;
    }

    /// <summary>
    /// Confirm is enabled only when a business and parameters are chosen and the trigger view
    /// reports itself available.
    /// </summary>
    private bool Disabled 
    {
        get
        {
            if(SelectedBusiness is null || StartParameters is null)
            {
                return true;
            }
            return !_triggerAvailable;
        }
    }

    /// <summary>
    /// Starts false, so Confirm stays disabled until the trigger view raises AvailableChanged with
    /// true.
    /// </summary>
    private bool _triggerAvailable = false;
    private void TriggerAvailableChanged(bool available)
    {
        _triggerAvailable = available;
    }

    private TimeSpan? MaxDuration;
    private TimeSpan? MaxRandomDelay;
    private bool IsTaskDisabled;
    /// <summary>
    /// Deletes first, then closes with an empty result. The toast is not awaited.
    /// </summary>
    private async Task Delete()
    {
        await Content.DeleteAsync();
        // 确认
        await DialogInstance.SetDialogResult(DialogResult.Ok<BusinessScope>(null));

        _ = DialogService.ToastSuccessAsync(Localizer[LocalizedKeys.Common.Deleted]);
    }

    private Task DeleteContentAsync()
    {
        return Content.DeleteAsync();
    }

    private void SelectedBusinessChanged(BusinessScope biz)
    {
        // Parameters belong to one business, so switching to another business clears them.
        // Selecting a business when none was set keeps the loaded parameters.
        if(SelectedBusiness is not null && SelectedBusiness.Id != biz.Id)
        {
            StartParameters = null;
        }

        SelectedBusiness = biz;
    }

    /// <summary>
    /// The result carries the dialog's current selection, which may differ from the plan's stored
    /// business if the selection was changed.
    /// </summary>
    public async Task Enable()
    {
        await Content.Update(x =>
        {
            x.IsDisabled = false;
        });

        // 确认
        await DialogInstance.SetDialogResult(DialogResult.Ok(SelectedBusiness));

        _ = DialogService.ToastSuccessAsync(Localizer[LocalizedKeys.Publication.PublicationEnabled]);
    }

    public async Task Disable()
    {
        await Content.Update(x =>
        {
            x.IsDisabled = true;
        });
        // 确认
        await DialogInstance.SetDialogResult(DialogResult.Ok(SelectedBusiness));

        _ = DialogService.ToastSuccessAsync(Localizer[LocalizedKeys.Publication.PublicationPaused]);
    }

    public async Task ShowStartParametersDialog()
    {
        var options = new DialogParameters();
        options.Modal = true;
        options.ShowTitle = false;
        options.PreventDismissOnOverlayClick = true;
        options.PreventScroll = true;
        options.Width = "950px";

        var task = await DialogService.ShowDialogAsync<PostPublishingParameterDialog>(new 
        {
            Context = SelectedBusiness,
            StartParameters = StartParameters
        }, options);

        var result = await task.Result;

        // A cancelled parameter dialog leaves the current parameters unchanged.
        if(result.Cancelled == false)
        {
            StartParameters = (PostPublishParameters)result.Data;
        }
    }
}
