/*
 * Routed page at /schedule/post that shows the scheduler's posting tasks and opens a modal dialog
 * to create one. On initialization it watches the injected scheduler's task collection, and Add
 * shows the creation dialog through the injected dialog service.
 */
using System.Collections.Generic;
using System.Linq;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.Autorun.Components.Publish;
using Norvilio.Components;
using Norvilio.MatrixFramework.Posting.Schedule;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Schedule;

[Route("/schedule/post")]
[Layout(typeof(MainLayout))]
public partial class ScheduledPublishTaskView(): StateComponentBase
{
  protected override void OnInitialized()
  {
    // Each time the watched collection is delivered, only PostingScheduledTask entries are kept,
    // copied into a new list that replaces the field.
    Watch(Scheduler, x => x.ScheduledTasks, x => ScheduledTasks = x.OfType<PostingScheduledTask>().ToList());
  }

  [Inject] private MatrixTaskScheduler Scheduler {get; set;} = null!;
  [Inject] private IDialogService DialogService {get; set;} = null!;

  [Inject] private IStringLocalizer Localizer {get; set;} = null!;

  Task Add() => DialogService.ShowDialogAsync<ScheduledPublishTaskDialog>(options =>
  {
    options.Header.Title = "创建发布计划";
    options.Modal = true;
    options.Width = "850px";
  });

  /// <summary>
  /// Starts empty so the page has a list before the watch callback first replaces it.
  /// </summary>
  private List<PostingScheduledTask> ScheduledTasks = new();

  private int TabIndex = 0;
}
