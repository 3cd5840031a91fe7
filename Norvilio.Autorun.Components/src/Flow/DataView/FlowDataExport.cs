using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components.Dialogs;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.DataView;

/// <summary>
/// The data views' export: a CSV file of the open tab in the exports folder, then a toast that
/// names it, or the error.
/// </summary>
internal static class FlowDataExport
{
    public static async Task ExportAsync(this IDialogService dialogs, Autoflow flow, string folder, string name, Func<string, Task<string?>> export)
    {
        if (flow.Exporting)
            return;
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, $"flow-{flow.Id}-{name}-{DateTime.Now:yyyyMMddHHmmss}.csv");
        if (await export(path) is { } error)
            await dialogs.ShowErrorAsync(error);
        else
            await dialogs.ToastSuccessAsync($"已导出到 {path}");
    }
}
