/*
 * Routed page at /schedule/flow that lists scheduled flow runs and opens the scheduling dialog to
 * create new ones. It keeps a local list in step with the scheduler by watching the scheduler's
 * task collection.
 */
using System.Collections.Generic;
using System.Linq;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Schedule;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Schedule
{
    [Route("/schedule/flow")]
    [Layout(typeof(MainLayout))]
    public partial class ScheduledFlowTaskView : StateComponentBase
    {
        [Inject]
        MatrixTaskScheduler Scheduler { get; set; }
        /// <summary>
        /// Replaced as a whole by the watch callback rather than edited in place.
        /// </summary>
        List<AutoflowScheduledTask> ScheduledTasks = new List<AutoflowScheduledTask>();
        [Inject]
        IDialogService DialogService { get; set; }
        [Inject]
        IStringLocalizer Localizer { get; set; }

        /// <summary>
        /// No Content parameter is passed, so the dialog starts in create mode and adds a new
        /// schedule on confirm.
        /// </summary>
        System.Threading.Tasks.Task Add() => DialogService.ShowDialogAsync<ScheduledFlowTaskDialog>(options =>
        {
            options.Header.Title = "创建运营计划";
            options.Modal = true;
            options.Width = "850px";
        });

        protected override void OnInitialized()
        {
            // The callback rebuilds the list from the scheduler's tasks and keeps only flow
            // schedules, dropping every other task type.
            base.Watch(Scheduler,
                x => x.ScheduledTasks,
                x =>
                    ScheduledTasks = x.OfType<AutoflowScheduledTask>().ToList());
        }
    }
}
