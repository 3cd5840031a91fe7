using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Tests.Matrix;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Omni;
using Norvilio.Omni.Components.Stats;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Official;
using SourceGeneration.ActionDispatcher;
using StandIn.Server;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.Omni;

/// <summary>
/// The Omni client against the stand-in server, which holds one authorized TikTok account of the user.
/// </summary>
public class OmniTests : BunitContext, IAsyncLifetime
{
    readonly string _folder = Directory.CreateTempSubdirectory("omni").FullName;
    WebApplication _server = null!;
    OmniInsight _insight = null!;

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        var store = _server.Services.GetRequiredService<Store>();
        var user = store.SignUp("omni@example.com", "abc123", store.SendCode("omni@example.com", 1), null);
        var token = store.SignIn("password", "omni@example.com", "abc123", Guid.NewGuid(), null, null).AccessToken;
        _insight = new OmniInsight { FollowerCount = 10, ViewCount = 300, UpdatedAt = 1 };
        _server.Services.GetRequiredService<OmniStore>().AddAccount(user.Id, (int)SocialOfficialApiPlatformId.TikTok, "tt1", "Tik", _insight);
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        Services.AddApiErrorHandler();
        Services.AddFluentUIComponents().AddLogging().AddCompositeLocalization().AddActionDispatcher()
            .AddIdentityClient(o => o.BaseAddress = _server.Urls.First(), s => s.AccessToken = token)
            .AddOmniClient(o => o.BaseAddress = _server.Urls.First());
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task AMatrixAccountIsBoundToItsOmniAccountWhoseInsightsTheTaskRefreshes()
    {
        var state = await MatrixStateTests.LoadAsync(_folder);
        await state.AddAccountsAsync([
            new MatrixAccount { Platform = SocialPlatform.TikTok, RawId = "tt1" },
            new MatrixAccount { Platform = SocialPlatform.Facebook, RawId = "tt1" }]);
        state.SetOmniState(Services.GetRequiredService<OmniState>());

        await state.RefreshOmniAccountsAsync();

        var account = state.Accounts[0];
        var omni = account.GetOmniAccount()!;
        Assert.Equal(("tt1", 10), (omni.RawId, omni.Insight.FollowerCount));
        Assert.Equal([omni.Id, 0], state.Accounts.Select(x => x.OmniId));
        Assert.Null(state.Accounts[1].GetOmniAccount());

        _insight.FollowerCount = 12;
        var task = new SocialInsightsRefreshTask(account);
        await state.TaskState.ExecuteAsync(task);
        Assert.Equal((MatrixTaskStatus.Completed, 12), (task.Status, omni.Insight.FollowerCount));

        var view = Render<StatsView>();
        view.WaitForState(() => view.FindComponents<StatsCard>().Count == 6);
        var cards = view.FindComponents<StatsCard>();
        var followers = cards.Single(x => x.Instance.Stats.Insights == SocialInsights.UserFollowers);
        Assert.Contains("粉丝", followers.Markup);
        Assert.Equal(12, followers.Instance.Stats.GetPlatformTotal(SocialOfficialApiPlatformId.TikTok));
        Assert.Equal(300, cards.Single(x => x.Instance.Stats.Insights == SocialInsights.PostViews).Instance.Stats.Total);
    }
}
