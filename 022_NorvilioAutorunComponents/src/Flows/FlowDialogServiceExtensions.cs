using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flows;

public static class FlowDialogServiceExtensions
{
    /// <summary>
    /// Opens the report of a flow run (the run's task id is the report id). The reports and their
    /// dialog come with the flow engine, which writes them; until it is in the build no run ends
    /// with a report and this opens nothing.
    /// </summary>
    public static Task ShowFlowReportDialogAsync(this IDialogService dialogService, long flowId, long reportId)
        => Task.CompletedTask;
}
