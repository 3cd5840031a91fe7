/*
 * Shows a flow's live counters in a Blazor component: it reads the flow's counter at
 * initialization, computes the values once, then recomputes them on every background tick and asks
 * for a re-render, until Dispose unsubscribes.
 */
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Pool;
using Lantern;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Flow.Home;

public partial class FlowCountView:  IDisposable
{
    [Parameter]
    public Autoflow Flow { get; set; } = null!;

    [Parameter]
    public EventCallback<FlowTabType> OnClick { get; set; }

    AutoflowCounter Counter;

	UsageAccountSnapshot Usage;

    double AttritionRate;

	int Risks;

    int ExecutionDuration;

    string DurationUnit;

    protected override void OnInitialized()
    {
        Counter = Flow.Counter;

        Refresh();

        BackgroundTickProvider.OnTick += Refresh;
    }

    void Refresh()
	{
        // With no run mode active, nothing is recomputed and the last values stay shown.
        if (Flow.Pool.RunMode == MatrixFramework.RunMode.None) return;
        Usage = Flow.Pool.GetUsageSnapshot();

        Risks = Counter.RealTimeRiskTriggered;
        ExecutionDuration = UnixTimeExtensions.ToDisplayText(TimeSpan.FromSeconds(Counter.Total.ExecutionDuration), out DurationUnit);

        var invested = Counter.RealTimeAccountInvested;
        // Skipping zero avoids dividing by zero; e.g. 3 banned of 12 invested gives 0.25.
        if (invested > 0)
            AttritionRate = (double)Counter.RealTimeAccountBanned / invested;

        // InvokeAsync moves the re-render onto the component's dispatcher, since ticks may arrive
        // from another thread.
        InvokeAsync(StateHasChanged);
    }

	Task Click(FlowTabType tab)
	{
		return OnClick.InvokeAsync(tab);
	}

    public void Dispose()
        => BackgroundTickProvider.OnTick -= Refresh;
}
