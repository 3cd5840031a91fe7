using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components;
using Xunit;

namespace Norvilio.Autorun.Tests.Components;

public class TabButtonGroupTests : BunitContext
{
    [Fact]
    public void ClickingATabRaisesItsIndex()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddFluentUIComponents();
        int? selected = null;
        var group = Render<TabButtonGroup>(p => p
            .Add(x => x.Items, ["发布计划", "发布历史", "草稿"])
            .Add(x => x.SelectedIndex, 0)
            .Add(x => x.SelectedIndexChanged, index => selected = index));

        group.FindAll("fluent-button")[2].Click();

        Assert.Equal(2, selected);
    }
}
