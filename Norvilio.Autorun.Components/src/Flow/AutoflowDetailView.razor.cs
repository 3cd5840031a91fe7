/*
 * Code-behind for a component that shows the detail of one Autoflow and lets the user start, stop
 * or delete it. On initialization it subscribes to the shared background tick and, when a flow is
 * supplied, watches the flow's Status and RiskRecords and records whether its platform supports
 * groups. Each tick, each tab change and each tab click clears the flow's risk records. Start
 * opens a modal dialog chosen by business type and passes the flow to it.
 */
using Norvilio.Autorun.Components.Flow.CustomTask;
using Norvilio.Autorun.Components.Flow.DataView;
using Norvilio.Autorun.Components.Flow.Home;
using Norvilio.Autorun.Components.Flow.Settings;
using Norvilio.Autorun.Components.Flow.StatView;
using Norvilio.Components;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Flow;

public partial class AutoflowDetailView : StateComponentBase
{
    [Inject] NavigationManager Navigation { get; set; }

    [Inject] IDialogService DialogService { get; set; }

    [Inject] AuthState Auth { get; set; }

    [Inject] AutoflowManager State { get; set; }

    [Inject] IStringLocalizer Localizer { get; set; }

    bool SupportGroup;

    bool Unavailable;

    [Parameter]
    public Autoflow Flow { get; set; }

    [Parameter]
    public string Class { get; set; }

    protected override void OnInitialized()
    {
        // This subscription happens even when Flow is null, and OnDispose removes it.
        BackgroundTickProvider.OnTick += OnTick;

        if (Flow != null)
        {
            SupportGroup = Flow.PlatformSupports.SupportGroup;

            Watch(Flow, x => x.Status);

            Watch(Flow, x => x.RiskRecords);
        }

        // Stays false when there is no flow, so the unavailable state only applies to a real flow
        // whose platform the user has no subscription for.
        Unavailable = Flow != null && !Auth.User.HasAvailableSubscription(Flow.PlatformId);
    }

    /// <summary>
    /// Exceptions are swallowed, including the null reference raised when the component has no flow
    /// but still receives ticks.
    /// </summary>
    void OnTick()
    {
        try
        {
            Flow.ClearRiskRecords();
        }
        catch
        {
        }
    }

    protected override void OnDispose()
    {
        BackgroundTickProvider.OnTick -= OnTick;
    }

    /// <summary>
    /// Task.Run unwraps the inner task, so the returned task completes when DeleteAsync does.
    /// </summary>
    Task Delete() => Task.Run(() => Flow.DeleteAsync());

    /// <summary>
    /// Opens the start dialog of the flow's business type, which starts the run.
    /// </summary>
    Task Start() => Flow.BusinessScope.BusinessType == BusinessType.B2B
        ? DialogService.ShowDialogAsync<AutoflowStartB2BDialog>(StartDialogOptions)
        : DialogService.ShowDialogAsync<AutoflowStartB2CDialog>(StartDialogOptions);

    /// <summary>
    /// The flow is wrapped in AutoflowStartDialogOptions under the "Content" parameter key, where
    /// either start dialog can read it.
    /// </summary>
    void StartDialogOptions(DialogOptions options)
    {
        options.Header.Title = "启动 AI 自动化任务";
        options.Modal = true;
        options.Width = "1000px";
        options.Parameters.Add("Content", new AutoflowStartDialogOptions { Flow = Flow });
    }

    void Stop()
    {
        Flow.Stop();
    }

    /// <summary>
    /// Starts on the home tab until a tab change or a TabClick replaces it.
    /// </summary>
    private string ActiveTabId = "tab-home";

    void OnActiveTabIdChanged(string tabId)
    {
        ActiveTabId = tabId;

        Flow.ClearRiskRecords();
    }

    void TabClick(FlowTabType tabType)
    {
        Flow.ClearRiskRecords();

        // A tab type without a case here leaves the current tab unchanged, although the risk
        // records have already been cleared.
        switch (tabType)
        {
            case FlowTabType.FilterBusiness:
                ActiveTabId = "tab-filter-business";
                break;
            case FlowTabType.FilterConsumer:
                ActiveTabId = "tab-filter-consumer";
                break;
            case FlowTabType.FilterGroup:
                ActiveTabId = "tab-data-group";
                break;
            case FlowTabType.Touch:
                ActiveTabId = "tab-touch";
                break;
            case FlowTabType.Search:
                ActiveTabId = "tab-search";
                break;
            case FlowTabType.Intercept:
                ActiveTabId = "tab-intercept";
                break;
            case FlowTabType.AccountUsage:
                ActiveTabId = "tab-account-usage";
                break;
            case FlowTabType.Risk:
                ActiveTabId = "tab-risk";
                break;
        }
    }
}
