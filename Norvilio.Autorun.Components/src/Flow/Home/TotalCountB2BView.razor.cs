/*
 * Blazor component that redraws when the flow's counter raises Updated. It subscribes during
 * initialization, asks today's count to refresh asynchronously, and passes redraw requests through
 * a debouncing rate limiter.
 */
using Norvilio.Identity.Client;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions;


namespace Norvilio.Autorun.Components.Flow.Home;

public partial class TotalCountB2BView:ComponentBase, IDisposable
{
#pragma warning disable CS8618
    private readonly RateLimiter _rateLimiter = RateLimiter.Debounce(200);
    private AutoflowCounter Counter;

    private bool ToC;

    [Parameter]
    public Autoflow Flow { get; set; }
    
    protected override void OnInitialized()
    {
        ToC = Flow.BusinessScope.BusinessType == MatrixFramework.Business.BusinessType.B2C;
        // Kept in a field so Dispose unsubscribes from this same counter even if Flow is later
        // reassigned.
        Counter = Flow.Counter;
        Counter.Updated += SafeStateHasChanged;
    }

    protected override Task OnInitializedAsync()
    {
        return Flow.Counter.Today.TryRefreshAsync(Flow);
    }
    
    public void Dispose()
    {
        Counter.Updated -= SafeStateHasChanged;
    }

    private void SafeStateHasChanged()
    {
        _rateLimiter.Invoke(() =>
        {
            // InvokeAsync moves the redraw onto the component's dispatcher, since Updated may be
            // raised from another thread.
            InvokeAsync(StateHasChanged);
        });
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
