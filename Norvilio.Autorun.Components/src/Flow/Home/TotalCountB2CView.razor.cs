/*
 * Shows a dashboard row of four cards with totals from the flow's counter, and re-renders them as
 * the counter changes. OnInitialized keeps the counter and subscribes to its Updated event, and
 * OnInitializedAsync then asks today's counter to refresh. Each event goes through a debounce
 * limiter before a render is queued on the component's dispatcher. BuildRenderTree hands each
 * card's numbers to RenderCard, which builds the card markup by hand. Dispose removes the handler
 * from the same counter instance.
 */
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions;
using RegularIcons = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;

namespace Norvilio.Autorun.Components.Flow.Home;

public class TotalCountB2CView: ComponentBase, IDisposable
{
    /// <summary>
    /// Added to every element and inline markup string this view emits, including those inside the
    /// card fragments.
    /// </summary>
    private const string ScopeAttribute = "b-qtepod15ys";

    [Parameter] public Autoflow Flow { get; set; }
    [Inject]private IStringLocalizer Localizer { get; set; }
    
    /// <summary>
    /// Kept from Flow at initialization so Dispose unsubscribes from the same instance that was
    /// subscribed to.
    /// </summary>
    private AutoflowCounter Counter;
    private bool ToC;
    private readonly RateLimiter _rateLimiter = RateLimiter.Debounce(200);
    
    protected override void OnInitialized()
    {
        // Subscribing here, before OnInitializedAsync starts the refresh, lets updates raised by
        // that refresh reach this view.
        ToC = Flow.BusinessScope.BusinessType == BusinessType.B2C;
        Counter = Flow.Counter;
        Counter.Updated += SafeStateHasChanged;
    }

    protected override Task OnInitializedAsync()
    {
        return Flow.Counter.Today.TryRefreshAsync(Flow);
    }

    public void Dispose()
    {
        // Without this, the counter would keep calling back into a component that has been
        // removed.
        Counter.Updated -= SafeStateHasChanged;
    }

    private void SafeStateHasChanged()
    {
        // InvokeAsync runs StateHasChanged on the renderer's dispatcher, so Updated can be raised
        // from any thread.
        _rateLimiter.Invoke(() => InvokeAsync(StateHasChanged));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid grid-cols-21 gap-6 w-full");
        builder.AddAttribute(2, ScopeAttribute);

        // Cards start at sequences 10, 20, 30 and 40, and RenderCard uses sequence through
        // sequence+2, so the four cards never share numbers in this builder.
        RenderCard(builder, 10, "flex flex-col col-span-5", "flex justify-between",
            IconOf<RegularIcons.Size20.Database>(), "采集",
            Counter.TodayB2CCollect, Counter.RealTimeContactCollectUniqueCount,
            "flex gap-2 items-center justify-between",
            ("同行", "text-accent", Counter.RealTimeContactSearchUniqueCount),
            ("客户", "text-accent", Counter.RealTimeContactInterceptCount));

        RenderCard(builder, 20, "flex flex-col col-span-6", "flex items-center justify-between",
            IconOf<RegularIcons.Size24.Filter>(), "同行",
            Counter.TodayBusinessFilter, Counter.RealTimeBusinessFilterUniqueCount,
            "flex gap-3 justify-between",
            ("待审", "text-accent", Counter.RealTimeBusinessFilterReviewUniqueCount),
            ("通过", "text-success", Counter.RealTimeBusinessFilterAllowUniqueCount),
            ("拒绝", "text-error", Counter.RealTimeBusinessFilterDenyUniqueCount));

        RenderCard(builder, 30, "flex flex-col col-span-5", "flex items-center justify-between",
            IconOf<RegularIcons.Size24.Filter>(), "客户",
            Counter.TodayConsumerFilter, Counter.RealTimeConsumerFilterUniqueCount,
            "flex gap-3 justify-between",
            ("通过", "text-success", Counter.RealTimeConsumerFilterAllowUniqueCount),
            ("拒绝", "text-error", Counter.RealTimeConsumerFilterDenyUniqueCount));

        RenderCard(builder, 40, "flex flex-col col-span-5", "flex items-center justify-between",
            IconOf<RegularIcons.Size20.HandPoint>(), "触达",
            Counter.TodayTouch, Counter.RealTimeContactTouchUniqueCount,
            "flex gap-3 justify-between",
            ("私信", "text-accent", Counter.RealTimeContactTouchMessageCount),
            ("评论", "text-accent", Counter.RealTimeContactTouchCommentCount));

        builder.CloseElement();
    }

    /// <summary>
    /// Renders one card: a header with icon and title, an optional today badge, the total, a
    /// divider, and one label/value pair for each entry in stats. An empty stats array leaves the
    /// stats row empty.
    /// </summary>
    private static void RenderCard(RenderTreeBuilder builder, int sequence, string cardClass, string headerClass,
        RenderFragment icon, string title, long today, long total, string statsClass,
        params (string Label, string ValueClass, long Value)[] stats)
    {
        builder.OpenComponent<FluentCard>(sequence);
        builder.AddComponentParameter(sequence + 1, "Class", cardClass);
        // The child content is its own fragment, so its sequence numbers restart at 0 regardless
        // of the card's sequence.
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", headerClass);
            content.AddAttribute(2, ScopeAttribute);

            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "flex items-center gap-2");
            content.AddAttribute(5, ScopeAttribute);
            content.AddContent(6, icon);
            content.AddMarkupContent(7, $"<h4 class=\"text-base text-semibold text-text\" {ScopeAttribute}>{title}</h4>");
            content.CloseElement();

            // The badge appears only for positive values. For example, today = 0 shows just the
            // icon and title, while today = 12 adds the today label and "+12". Fixed sequence
            // numbers let the diff add or remove the badge cleanly.
            if (today > 0)
            {
                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "flex items-center gap-1");
                content.AddAttribute(10, ScopeAttribute);
                content.AddMarkupContent(11, $"<h4 class=\"text-sm text-muted\" {ScopeAttribute}>今日</h4>");
                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "text-sm font-semibold text-accent");
                content.AddAttribute(14, ScopeAttribute);
                content.AddContent(15, "+");
                content.AddContent(16, today);
                content.CloseElement();
                content.AddContent(17, IconOf<RegularIcons.Size16.ArrowTrending>());
                content.CloseElement();
            }

            content.CloseElement();

            content.OpenElement(18, "div");
            content.AddAttribute(19, "class", "mt-3 h-8 text-2xl font-semibold text-accent");
            content.AddAttribute(20, ScopeAttribute);
            content.AddContent(21, total);
            content.CloseElement();

            content.AddMarkupContent(22, $"<div class=\"border-t-1 border-gray-200 mt-2 my-4\" {ScopeAttribute}></div>");

            content.OpenElement(23, "div");
            content.AddAttribute(24, "class", statsClass);
            content.AddAttribute(25, ScopeAttribute);
            // Each iteration reuses sequences 26 to 32, so the renderer matches the pairs by
            // position. The first card yields two pairs, and the second yields three.
            foreach (var stat in stats)
            {
                content.OpenElement(26, "dl");
                content.AddAttribute(27, ScopeAttribute);
                content.AddMarkupContent(28, $"<dt {ScopeAttribute}>{stat.Label}</dt>");
                content.OpenElement(29, "dd");
                content.AddAttribute(30, "class", stat.ValueClass);
                content.AddAttribute(31, ScopeAttribute);
                content.AddContent(32, stat.Value);
                content.CloseElement();
                content.CloseElement();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment that renders a FluentIcon of the given type. The new() constraint allows
    /// a fresh icon value to be created on every render.
    /// </summary>
    private static RenderFragment IconOf<TIcon>() where TIcon : Icon, new() => builder =>
    {
        builder.OpenComponent<FluentIcon<TIcon>>(0);
        builder.AddComponentParameter(1, "Value", new TIcon());
        builder.CloseComponent();
    };
}
