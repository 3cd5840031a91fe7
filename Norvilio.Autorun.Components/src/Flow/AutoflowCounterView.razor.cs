/*
 * Shows an autoflow's counter and redraws it whenever the counter raises Updated. Each redraw
 * request passes through a shared debounce limiter, then InvokeAsync runs it on the component's
 * dispatcher. OnInitialized attaches the handler and Dispose detaches it, so the two must stay
 * paired.
 */
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions;

namespace Norvilio.Autorun.Components.Flow;

public partial class AutoflowCounterView : ComponentBase, IDisposable
{
    readonly RateLimiter _rateLimiter = RateLimiter.Debounce(200);

    [Parameter]
    public Autoflow Flow { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Inject]
    IStringLocalizer Localizer { get; set; }

    [Parameter]
    public EventCallback<FlowTabType> OnClick { get; set; }

    AutoflowCounter Counter;
    bool ToC;
    protected override void OnInitialized()
    {
        // ToC is set once at initialization, so a later change to Flow's business type is not
        // picked up.
        ToC = this.Flow.BusinessScope.BusinessType == BusinessType.B2C;
        Counter = this.Flow.Counter;
        Counter.Updated += SafeStateHasChanged;
    }

    public void Dispose()
    {
        Counter.Updated -= SafeStateHasChanged;
    }

    private void SafeStateHasChanged()
    {
        // InvokeAsync lets Updated fire from any thread while StateHasChanged still runs on the
        // component's dispatcher.
        _rateLimiter.Invoke(() => InvokeAsync(StateHasChanged));
    }

    private Task Click(FlowTabType tab)
    {
        return OnClick.InvokeAsync(tab);
    }
}
