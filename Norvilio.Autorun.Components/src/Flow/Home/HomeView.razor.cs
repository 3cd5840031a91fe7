/*
 * Hosts the home view's four statistic charts. On initialization it starts four loaders side by
 * side on the thread pool, all sharing one cancellation token, and each fills its own Item list,
 * which stays null until its query returns. Disposal cancels that token so loaders still running
 * stop quietly, while other failures go to the component's exception dispatch. The static option
 * sets fix how each chart is drawn.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ApexCharts;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using System.Threading;
using Norvilio.MatrixFramework.Automation;

namespace Norvilio.Autorun.Components.Flow.Home;

public partial class HomeView : IDisposable
{
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
    [Parameter] public Autoflow Flow { get; set; } = null!;
    [Parameter] public EventCallback<FlowTabType> OnClick { get; set; }

    private List<Item>? FilterScoreStats;
    private List<Item>? FilterDenyStats;
    private List<Item>? RegionStats;
    private List<Item>? TermFilterStats;
    private readonly CancellationTokenSource _cts = new();

    protected override void OnInitialized()
    {
        var ct = _cts.Token;
        // The loads are fire-and-forget and not awaited, so initialization finishes at once and
        // each chart fills in as its result arrives. LoadAsync keeps their exceptions from going
        // unobserved.
        _ = LoadAsync(() => Task.Run(() => GetSearchStatsAsync(ct)));
        _ = LoadAsync(() => Task.Run(() => GetFilterDenyStatsAsync(ct)));
        _ = LoadAsync(() => Task.Run(() => GetFilterScoreStatsAsync(ct)));
        _ = LoadAsync(() => Task.Run(() => GetFilterReasonStatsAsync(ct)));
    }

    private async Task LoadAsync(Func<Task> loader)
    {
        // Cancellation raised after Dispose is swallowed. Any other exception is passed to
        // DispatchExceptionAsync, which surfaces it on the renderer as if a lifecycle method had
        // thrown it.
        try
        {
            await loader();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            await DispatchExceptionAsync(ex);
        }
    }

    public void Dispose()
    {
        // Cancel runs before Dispose so loaders holding the copied token observe cancellation.
        _cts.Cancel();
        _cts.Dispose();
    }

    /// <summary>
    /// Distributed gives each bar its own colour, and the legend stays hidden.
    /// </summary>
    private static readonly ApexChartOptions<Item> FilterScoreChartOptions = new()
    {
        Chart = DefaultChartSettings,
        Yaxis =
        [
            new YAxis
            {
                Labels = new YAxisLabels { Show = false },
            }
        ],
        PlotOptions = new PlotOptions()
        {
            Bar = new() { Distributed = true }
        },
        Legend = new Legend()
        {
            Show = false
        }
    };

    private static readonly ApexChartOptions<Item> FilterDenyChartOptions = new()
    {
        Chart = DefaultChartSettings,
        Legend = new Legend
        {
            Position = LegendPosition.Top,
        },
    };

    private static readonly ApexChartOptions<Item> TermFilterChartOptions = new()
    {
        Chart = DefaultChartSettings,
        Yaxis =
        [
            new YAxis
            {
                Labels = new YAxisLabels { Show = false },
            }
        ],
        Legend = new Legend
        {
            Position = LegendPosition.Top,
            FontSize = "14px",
        },
    };

    private static readonly ApexChartOptions<Item> RegionChartOptions = new()
    {
        Chart = DefaultChartSettings,
        Xaxis = new XAxis
        {
            Labels = new XAxisLabels { Show = false }
        },
        Yaxis =
        [
            new YAxis
            {
                Labels = new YAxisLabels
                {
                    Style = new AxisLabelStyle
                    {
                        FontSize = "14px",
                    }
                }
            }
        ],
        PlotOptions = new PlotOptions()
        {
            Bar = new PlotOptionsBar
            {
                Horizontal = true,
                Distributed = true,
            }
        },
        Legend = new Legend()
        {
            Show = false
        }
    };

    /// <summary>
    /// This is a property rather than a field, so each options object gets its own Chart instance.
    /// It also lets the static initializers above read it regardless of declaration order.
    /// </summary>
    private static ApexCharts.Chart DefaultChartSettings => new()
    {
        Toolbar = new Toolbar { Show = false },
        ContextMenu = new ChartContextMenu { Enabled = false },
    };

    private sealed class Item
    {
        public required string Name { get; init; }
        public int Value { get; init; }
    }
}
