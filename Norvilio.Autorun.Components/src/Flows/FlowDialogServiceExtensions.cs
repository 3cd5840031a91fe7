using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flows;

public static class FlowDialogServiceExtensions
{
    /// <summary>
    /// Opens the report of a flow run (the run's task id is the report id).
    /// </summary>
    public static Task ShowFlowReportDialogAsync(this IDialogService dialogService, long flowId, long reportId)
        => dialogService.ShowDialogAsync<AutoflowReportDialog>(options =>
        {
            options.Header.Title = "运行报告";
            options.Modal = true;
            options.Width = "560px";
            options.Parameters.Add("Content", (flowId, reportId));
        });
}
