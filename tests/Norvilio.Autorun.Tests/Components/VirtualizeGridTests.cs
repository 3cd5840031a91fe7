using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components;
using Xunit;

namespace Norvilio.Autorun.Tests.Components;

public class VirtualizeGridTests : BunitContext
{
    [Fact]
    public async Task RowsHoldAsManyCardsAsTheBreakpointAllows()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddFluentUIComponents();
        var grid = Render<VirtualizeGrid<int>>(p => p
            .Add(x => x.Items, Enumerable.Range(1, 10).ToList())
            .Add(x => x.ItemSize, 240)
            .Add(x => x.ItemTemplete, (RenderFragment<int>)(i => b => b.AddMarkupContent(0, $"<span class=\"card\">{i}</span>"))));
        Assert.Equal([4, 4, 2], grid.FindAll("div.grid").Select(row => row.QuerySelectorAll(".card").Length));

        var breakpoint = grid.FindComponent<FluentGrid>().Instance.OnBreakpointEnter;
        await grid.InvokeAsync(() => breakpoint.InvokeAsync(GridItemSize.Md));

        Assert.Equal([3, 3, 3, 1], grid.FindAll("div.grid").Select(row => row.QuerySelectorAll(".card").Length));
    }
}
