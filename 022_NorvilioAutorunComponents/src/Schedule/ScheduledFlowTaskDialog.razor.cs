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
        ScheduleTaskBaseView BaseRef;

        [Parameter]
        public AutoflowScheduledTask Content { get; set; }

        Autoflow SelectedFlow;
        AutoflowStartParameters StartParameters;
        ScheduleTrigger Trigger;
        TimeSpan? MaxDuration, MaxRandomDelay;
        bool IsTaskDisabled;
        bool _triggerAvailable = false;

        [CascadingParameter]
        public IDialogInstance DialogInstance { get; set; }

        protected override void OnInitialized()
        {
            // Null Content means a new schedule. The fields stay null, so Confirm stays disabled
            // until a flow and start parameters are chosen. The trigger is passed to the base view
            // by the markup, not copied here.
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
        /// Confirm needs a flow, its start parameters and a trigger the base view reports as
        /// available.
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
            // Start parameters belong to one flow. Picking a different flow clears them, which
            // disables Confirm again; re-picking the same flow keeps them.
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

        async Task Delete() => await Content.DeleteAsync();
    }
}
