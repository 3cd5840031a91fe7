using System.Reflection;
using Avalonia.Controls;
using Bunit;
using Lantern;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components.Hybrid;

namespace Norvilio.Autorun.Tests.Components;

public class WindowControlBarTests : BunitContext
{
    public class App : DispatchProxy
    {
        public static int Closed;
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => targetMethod!.Name switch
        {
            "get_MainWindow" => Create<IBrowserWindow, App>(),
            "Close" => ++Closed,
            _ => WindowState.Normal,
        };
    }

    /// <summary>The close button asks first: 取消 keeps the window, 关闭 closes it.</summary>
    [Fact]
    public async Task TheCloseButtonClosesTheWindowOnlyOnItsCloseAnswer()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddFluentUIComponents().AddSingleton(DispatchProxy.Create<ILanternApp, App>());
        var dialogs = Render<FluentDialogProvider>();
        var bar = Render<WindowControlBar>(p => p.Add(x => x.CloseConfirm, true));
        foreach (var (answer, closed) in new[] { ("取消", 0), ("关闭", 1) })
        {
            var close = bar.InvokeAsync(() => bar.FindComponents<FluentButton>()[2].Instance.OnClick.InvokeAsync());
            dialogs.WaitForElement($"fluent-button:contains('{answer}')");
            await dialogs.InvokeAsync(() => dialogs.FindComponents<FluentButton>().Single(x => x.Markup.Contains(answer)).Instance.OnClick.InvokeAsync());
            await close;
            Assert.Equal(closed, App.Closed);
        }
    }
}
