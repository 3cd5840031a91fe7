/*
 * Backs a dialog that either creates a scheduled flow run or edits the task passed in as Content.
 * It holds the chosen flow, its start parameters, the duration and random-delay limits and the
 * disabled state. It saves them as a new schedule or writes them back into the existing task.
 * Start parameters come from a separate start dialog that depends on the flow's business type. The
 * trigger is read from the BaseRef child view at confirm time, and each action closes the dialog
 * once its work finishes.
 */
using System;
using System.Threading.Tasks;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Schedule;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Schedule
{
    public partial class ScheduledFlowTaskDialog
    {
        /// <summary>
        /// Child view reference that Confirm dereferences to read the trigger, so it has to be
        /// bound before Confirm can run.
        /// </summary>
        ScheduleTaskBaseView BaseRef;

        /// <summary>
        /// Null means create mode; otherwise the existing task whose values are copied in on
        /// initialization and written back on confirm.
        /// </summary>
        [Parameter]
        public AutoflowScheduledTask Content { get; set; }

        Autoflow SelectedFlow;
        AutoflowStartParameters StartParameters;
        ScheduleTrigger Trigger;
        TimeSpan? MaxDuration, MaxRandomDelay;
        bool IsTaskDisabled;
        /// <summary>
        /// Changed only through TriggerAvailableChanged; it starts false, so confirming stays
        /// blocked until a trigger is reported as available.
        /// </summary>
        bool _triggerAvailable = false;

        [CascadingParameter]
        public IDialogInstance DialogInstance { get; set; }

        protected override void OnInitialized()
        {
            // In create mode every field keeps its default, so Disabled stays true until a flow
            // and parameters are chosen.
            if (Content == null)
            {
                return;
            }

            SelectedFlow = Content.Flow;
            StartParameters = Content.StartParameters;
            IsTaskDisabled = Content.IsDisabled;
            MaxDuration = Content.MaxDuration;
            MaxRandomDelay = Content.MaxRandomDelay;
        }

        /// <summary>
        /// Confirmation needs all three of flow, parameters and an available trigger; with flow and
        /// parameters set but _triggerAvailable false, this still returns true.
        /// </summary>
        bool Disabled
        {
            get
            {
                if (SelectedFlow == null || StartParameters == null)
                    return true;

                return !_triggerAvailable;
            }
        }

        private void TriggerAvailableChanged(bool available)
        {
            _triggerAvailable = available;
        }

        void SelectedFlowChanged(Autoflow flow)
        {
            // Parameters belong to one flow, so switching to a different Id drops them. The first
            // selection, while SelectedFlow is still null, keeps any existing parameters, and so
            // does picking the same Id again.
            if (SelectedFlow != null && SelectedFlow.Id != flow.Id)
            {
                // 重置参数配置
                StartParameters = null;
            }

            SelectedFlow = flow;
        }

        [Inject]
        IDialogService DialogService { get; set; }
        [Inject]
        AutoflowManager FlowState { get; set; }
        [Inject]
        MatrixTaskScheduler Scheduler { get; set; }
        [Inject]
        IStringLocalizer Localizer { get; set; }

        [Inject]
        AutoflowScheduleManager Schedules { get; set; }

        async Task Delete()
        {
            // Deletes first, then closes without a result value.
            await Content.DeleteAsync();
            await DialogInstance.CloseAsync();
        }

        async Task Enable()
        {
            // Enable and Disable only flip IsDisabled on the stored task and return the selected
            // flow as the dialog result.
            await Content.Update(x => x.IsDisabled = false);
            await DialogInstance.CloseAsync(SelectedFlow);
        }

        async Task Disable()
        {
            await Content.Update(x => x.IsDisabled = true);
            await DialogInstance.CloseAsync(SelectedFlow);
        }

        /// <summary>
        /// The flow's start dialog (B2B or B2C) in edit mode sets the parameters.
        /// </summary>
        async Task ShowStartParametersDialog()
        {
            // Shared by both dialog kinds; it passes the current parameters in edit mode so the
            // start dialog opens prefilled.
            void Options(DialogOptions options)
            {
                options.Header.Title = "设置启动参数";
                options.Modal = true;
                options.Width = "1000px";
                options.Parameters.Add("Content", new Norvilio.Autorun.Components.Flow.AutoflowStartDialogOptions
                {
                    Flow = SelectedFlow,
                    StartParameters = StartParameters,
                    IsEditMode = true,
                });
            }

            // B2B flows get the B2B start dialog; every other business type falls back to the B2C
            // one.
            var result = SelectedFlow.BusinessScope.BusinessType == MatrixFramework.Business.BusinessType.B2B
                ? await DialogService.ShowDialogAsync<Norvilio.Autorun.Components.Flow.AutoflowStartB2BDialog>(Options)
                : await DialogService.ShowDialogAsync<Norvilio.Autorun.Components.Flow.AutoflowStartB2CDialog>(Options);
            // A cancelled dialog leaves the previous parameters untouched.
            if (!result.Cancelled)
                StartParameters = result.GetValue<AutoflowStartParameters>();
        }

        /// <summary>
        /// Saves the plan (a new one, or the changes of the one opened) with the trigger as set.
        /// </summary>
        async Task Confirm()
        {
            // The null-forgiving operator only quiets the compiler, so a null trigger would be
            // passed on as is.
            var trigger = BaseRef.GetTrigger()!;
            // Create mode adds a new schedule; edit mode writes all five values back in a single
            // Update call.
            if (Content == null)
            {
                await Schedules.AddAsync(SelectedFlow, StartParameters, trigger, MaxDuration, MaxRandomDelay);
            }
            else
            {
                await Content.Update(x =>
                {
                    x.Flow = SelectedFlow;
                    x.StartParameters = StartParameters;
                    x.Trigger = trigger;
                    x.MaxDuration = MaxDuration;
                    x.MaxRandomDelay = MaxRandomDelay;
                });
            }
            // Closes only after the save completes, returning the flow as the result.
            await DialogInstance.CloseAsync(SelectedFlow);
        }
    }
}
