using ApexCharts;
using Bunit;
using Xunit;

namespace Norvilio.Autorun.Tests.Components;

public class ApexChartTests : BunitContext
{
    public record Item(string Name, int Value);

    private IRenderedComponent<ApexChart<Item>> RenderChart(SeriesType type, params Item[] items)
        => Render<ApexChart<Item>>(p => p
            .Add(x => x.Options, new ApexChartOptions<Item>())
            .Add(x => x.Height, "300")
            .AddChildContent<ApexPointSeries<Item>>(s => s
                .Add(x => x.Items, items)
                .Add(x => x.XValue, e => e.Name)
                .Add(x => x.YValue, e => e.Value)
                .Add(x => x.SeriesType, type)
                .Add(x => x.ShowDataLabels, true)));

    [Fact]
    public void BarSeriesDrawsOneBarPerItem()
    {
        var chart = RenderChart(SeriesType.Bar, new("0-20", 4), new("20-60", 10), new("60-100", 0));

        var bars = chart.FindAll("rect.apexcharts-bar-area");
        Assert.Equal(3, bars.Count);
        Assert.Equal("0%", bars[2].GetAttribute("height"));
    }

    [Fact]
    public void DonutSeriesSkipsEmptySlices()
    {
        var chart = RenderChart(SeriesType.Donut, new("低匹配", 3), new("非目标", 0), new("其他", 1));

        Assert.Equal(2, chart.FindAll("circle.apexcharts-pie-slice").Count);
        Assert.Contains("75%", chart.Markup);
    }
}
