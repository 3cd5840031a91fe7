using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.OneSite.Contents;
using SourceGeneration.ActionDispatcher;
using Welrevel.Extensions.Blazor;
using Xunit;

namespace Norvilio.Autorun.Tests;

public class StateComponentBaseTests
{
    private class LogoCountView : StateComponentBase
    {
        [Parameter] public LogoCloudContent Content { get; set; }
        private int _count;
        private string _message = "";

        protected override void OnInitialized()
        {
            Watch(Content, x => x.Items.Count, x => _count = x);
            SubscribeAction<ActionEventMessage>(x => _message = x.Message);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, $"{_count} {_message}");
    }

    [Fact]
    public void WatchedChangeRerenders()
    {
        using var context = new BunitContext();
        context.Services.AddActionDispatcher();
        var content = new LogoCloudContent();
        var view = context.Render<LogoCountView>(p => p.Add(x => x.Content, content));
        Assert.Equal("0 ", view.Markup);

        content.Items.Add(new LogoItem());
        Assert.Equal("0 ", view.Markup);
        content.AcceptChanges();
        view.WaitForAssertion(() => Assert.Equal("1 ", view.Markup));
    }

    [Fact]
    public async Task DispatchedActionReachesSubscriber()
    {
        using var context = new BunitContext();
        context.Services.AddActionDispatcher();
        var view = context.Render<LogoCountView>(p => p.Add(x => x.Content, new LogoCloudContent()));

        await context.Services.GetRequiredService<IActionDispatcher>().Notify(new OpenEventMessage(ActionEventLevel.Warning, "上传", "失败"));
        view.WaitForAssertion(() => Assert.Equal("0 失败", view.Markup));

        view.Instance.Dispose();
        await context.Services.GetRequiredService<IActionDispatcher>().Notify(new OpenEventMessage(ActionEventLevel.Warning, "上传", "again"));
        Assert.Equal("0 失败", view.Markup);
    }
}
