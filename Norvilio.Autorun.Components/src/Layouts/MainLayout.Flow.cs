using Norvilio.Autorun.Components.Flow;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Layouts;

public partial class MainLayout
{
    /// <summary>
    /// Opens the create-flow dialog; the new flow joins the side bar.
    /// </summary>
    Task AddFlow() => DialogService.ShowDialogAsync<AutoflowCreateDailog>(options =>
    {
        options.Header.Title = "创建运营流程";
        options.Modal = true;
        options.Width = "800px";
    });
}
