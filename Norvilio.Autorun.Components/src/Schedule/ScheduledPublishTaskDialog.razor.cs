/*
 * Edits an existing scheduled publishing task inside a dialog, or creates a new one when no
 * Content is passed. OnInitialized copies the task's business, start parameters, disabled flag and
 * time limits into local fields, and the user changes those copies. Confirm, Enable, Disable and
 * Delete each write to the task and then close the dialog. Start parameters come from a nested
 * BusinessPublishDialog opened in edit mode, and Confirm reads the trigger from the child
 * ScheduleTaskBaseView through BaseRef. Disabled stays true until a business, parameters and an
 * available trigger are all present.
 */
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
using Norvilio.Components.Dialogs;
using System;
using System.Threading.Tasks;


namespace Norvilio.Autorun.Components.Schedule;

public partial class ScheduledPublishTaskDialog : ComponentBase
{
    /// <summary>
    /// Reference to the child view that builds the trigger; Confirm calls GetTrigger on it, so it
    /// must be bound before Confirm runs.
    /// </summary>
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
    PostingScheduleManager Postings { get; set; }

    [Inject]
    MatrixTaskScheduler Scheduler { get; set; }
    [Inject]
    IStringLocalizer Localizer { get; set; }

    BusinessScope SelectedBusiness;

    PostPublishParameters StartParameters;
    protected override void OnInitialized()
    {
        // With no task to edit, business and parameters stay null, so Disabled remains true until
        // the user chooses both.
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

    private bool Disabled 
    {
        get
        {
            if(SelectedBusiness is null || StartParameters is null)
            {
                return true;
            }
            // _triggerAvailable starts false and is set only by TriggerAvailableChanged, so a
            // usable trigger has to be reported before Disabled turns false.
            return !_triggerAvailable;
        }
    }

    private bool _triggerAvailable = false;
    private void TriggerAvailableChanged(bool available)
    {
        _triggerAvailable = available;
    }

    private TimeSpan? MaxDuration;
    private TimeSpan? MaxRandomDelay;
    private bool IsTaskDisabled;
    private async Task Delete()
    {
        await Content.DeleteAsync();
        // 确认
        await DialogInstance.CloseAsync();

        // The toast is not awaited, so Delete finishes once the dialog has closed; unlike the
        // other actions, it closes with no result.
        _ = DialogService.ToastSuccessAsync(Localizer[LocalizedKeys.Common.Deleted]);
    }

    private Task DeleteContentAsync()
    {
        return Content.DeleteAsync();
    }

    private void SelectedBusinessChanged(BusinessScope biz)
    {
        // Choosing a different business clears the parameters, which were picked for the old one.
        // For example, editing a task for business A and choosing B sets StartParameters to null
        // and makes Disabled true again. The first selection, or choosing the same Id again, keeps
        // them.
        if(SelectedBusiness is not null && SelectedBusiness.Id != biz.Id)
        {
            StartParameters = null;
        }

        SelectedBusiness = biz;
    }

    public async Task Enable()
    {
        // Enable and Disable write only IsDisabled to the stored task, so any other edits made in
        // the dialog are not saved by them.
        await Content.Update(x =>
        {
            x.IsDisabled = false;
        });

        // 确认
        await DialogInstance.CloseAsync(SelectedBusiness);

        _ = DialogService.ToastSuccessAsync(Localizer[LocalizedKeys.Publication.PublicationEnabled]);
    }

    public async Task Disable()
    {
        await Content.Update(x =>
        {
            x.IsDisabled = true;
        });
        // 确认
        await DialogInstance.CloseAsync(SelectedBusiness);

        _ = DialogService.ToastSuccessAsync(Localizer[LocalizedKeys.Publication.PublicationPaused]);
    }

    /// <summary>
    /// The business's publish dialog in edit mode sets the parameters.
    /// </summary>
    public async Task ShowStartParametersDialog()
    {
        var result = await DialogService.ShowDialogAsync<BusinessPublishDialog>(options =>
        {
            options.Modal = true;
            options.Width = "950px";
            options.Parameters.Add(nameof(BusinessPublishDialog.Content), new BusinessPublishDialogOptions
            {
                Business = SelectedBusiness,
                PublishParameters = StartParameters,
                IsEditMode = true,
            });
        });

        // A cancelled nested dialog leaves the current parameters unchanged.
        if(result.Cancelled == false)
        {
            StartParameters = result.GetValue<PostPublishParameters>();
        }
    }

    /// <summary>
    /// Saves the plan (a new one, or the changes of the one opened) with the trigger as set.
    /// </summary>
    private async Task Confirm()
    {
        // Confirm relies on BaseRef being set and returning a trigger; neither is checked here.
        var trigger = BaseRef.GetTrigger()!;
        if (Content is null)
        {
            await Postings.AddAsync(SelectedBusiness, StartParameters, trigger, MaxDuration, MaxRandomDelay);
        }
        else
        {
            // All edited values are applied in a single Update callback, and IsDisabled is left as
            // it was.
            await Content.Update(x =>
            {
                x.BusinessScope = SelectedBusiness;
                x.StartParameters = StartParameters;
                x.Trigger = trigger;
                x.MaxDuration = MaxDuration;
                x.MaxRandomDelay = MaxRandomDelay;
            });
        }
        // The chosen business is returned as the dialog result on both the create and the edit
        // path.
        await DialogInstance.CloseAsync(SelectedBusiness);
    }
}
