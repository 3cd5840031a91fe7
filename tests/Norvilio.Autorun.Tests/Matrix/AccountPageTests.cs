using System.Reflection;
using Bunit;
using Lantern;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Components;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using SourceGeneration.ActionDispatcher;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.Matrix;

public class AccountPageTests : BunitContext
{
    private readonly string _folder = Directory.CreateTempSubdirectory("page").FullName;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Directory.Delete(_folder, true);
    }

    public class NoApp : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => null;
    }

    /// <summary>The services of the account screens, for a user who has paid for TikTok.</summary>
    internal static async Task<MatrixState> AddServicesAsync(BunitContext context, string folder)
    {
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        var user = new UserInfo { Subscriptions = [new() { ModuleId = (long)SocialPlatformId.TikTok }] };
        context.Services.RemoveAll<IStringLocalizer>();
        context.Services.AddFluentUIComponents().AddActionDispatcher().AddCompositeLocalization()
            .AddIdentityClient(o => o.BaseAddress = "http://127.0.0.1:9", s => s.User = user);
        var state = await MatrixStateTests.LoadAsync(folder);
        context.Services.AddSingleton(state).AddSingleton(state.Options).AddSingleton(state.TaskState)
            .AddSingleton(DispatchProxy.Create<ILanternApp, NoApp>()).AddMatrixDbContext(folder);
        context.Render<FluentTooltipProvider>();
        return state;
    }

    [Fact]
    public async Task SearchSortAndFilterPickTheCardsAndUnpaidPlatformsAreDisabled()
    {
        var state = await AddServicesAsync(this, _folder);
        var tag = await state.AddTagAsync("t", MatrixTagType.Account);
        await state.AddAccountsAsync([
            new MatrixAccount { Platform = SocialPlatform.TikTok, Name = "Alice", CreatedAt = 1, WeightLevel = MatrixAccountWeightLevel.Core },
            new MatrixAccount { Platform = SocialPlatform.TikTok, Name = "Bob", CreatedAt = 2, TagIds = [tag.Id] },
            new MatrixAccount { Platform = SocialPlatform.TikTok, Name = "alina", CreatedAt = 3, TagIds = [tag.Id] },
            new MatrixAccount { Platform = SocialPlatform.Facebook, Name = "Al demo", CreatedAt = 4 }]);
        var page = Render<Account>();
        string[] Cards() => page.FindComponents<AccountCard>().Select(x => x.Instance.Account.Name!).ToArray();

        Assert.Equal(["Al demo", "alina", "Bob", "Alice"], Cards());
        Assert.Equal([true, false, false, false], page.FindComponents<AccountCard>().Select(x => x.Instance.Disabled));

        await page.InvokeAsync(() => page.FindComponent<FluentTextInput>().Instance.ValueChanged.InvokeAsync(" al "));
        Assert.Equal(["Al demo", "alina", "Alice"], Cards());
        var oldest = page.FindComponent<SortMenuButton>().FindAll("fluent-menu-item")[1];
        oldest.TriggerEvent("onmenuitemchange", new MenuItemEventArgs { Id = oldest.Id, Checked = true });
        Assert.Equal(["Alice", "alina", "Al demo"], Cards());

        var sider = page.FindComponent<AccountFilterSider>().Instance;
        await page.InvokeAsync(() => sider.ConditionChanged.InvokeAsync(new AccountFilterCondition { Tag = new MatrixTag { Id = tag.Id } }));
        Assert.Equal(["alina"], Cards());
        await page.InvokeAsync(() => sider.ConditionChanged.InvokeAsync(new AccountFilterCondition { WeightLevel = MatrixAccountWeightLevel.Core }));
        Assert.Equal(["Alice"], Cards());

        Assert.Equal(["Alice"], Render<Account>().FindComponents<AccountCard>().Select(x => x.Instance.Account.Name));
    }
}
