// Stands in for the option classes of the Blazor-ApexCharts package (not served): only the members the flow home (Norvilio.Autorun.Components) sets.
namespace ApexCharts;

public class ApexChartOptions<TItem> where TItem : class
{
    public Chart? Chart { get; set; }
    public List<YAxis>? Yaxis { get; set; }
    public XAxis? Xaxis { get; set; }
    public PlotOptions? PlotOptions { get; set; }
    public Legend? Legend { get; set; }
}

public class Chart
{
    /// <summary>This replacement draws no toolbar; Show only records the wish.</summary>
    public Toolbar? Toolbar { get; set; }
    /// <summary>This replacement has no context menu; Enabled only records the wish.</summary>
    public ChartContextMenu? ContextMenu { get; set; }
}

public class Toolbar
{
    public bool? Show { get; set; }
}

public class ChartContextMenu
{
    public bool? Enabled { get; set; }
}

public class XAxis
{
    public XAxisLabels? Labels { get; set; }
}

public class XAxisLabels
{
    public bool? Show { get; set; }
}

public class YAxis
{
    public YAxisLabels? Labels { get; set; }
}

public class YAxisLabels
{
    public bool? Show { get; set; }
    public AxisLabelStyle? Style { get; set; }
}

public class AxisLabelStyle
{
    public string? FontSize { get; set; }
}

public class PlotOptions
{
    public PlotOptionsBar? Bar { get; set; }
}

public class PlotOptionsBar
{
    /// <summary>Each bar takes its own colour from the palette.</summary>
    public bool? Distributed { get; set; }
    /// <summary>Bars run left to right, categories down the y axis.</summary>
    public bool? Horizontal { get; set; }
}

public class Legend
{
    public bool? Show { get; set; }
    public LegendPosition? Position { get; set; }
    public string? FontSize { get; set; }
}

public enum LegendPosition
{
    Top,
    Bottom
}

public enum SeriesType
{
    Bar,
    Donut
}
