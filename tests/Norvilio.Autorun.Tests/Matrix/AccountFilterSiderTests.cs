using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Autorun.Tests.Matrix;

public class AccountFilterSiderTests : BunitContext
{
    private readonly string _folder = Directory.CreateTempSubdirectory("matrix").FullName;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task EachFacetCountsWithoutItsOwnSelection()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddFluentUIComponents().AddActionDispatcher().AddLocalization()
            .AddIdentityClient(o => o.BaseAddress = "http://127.0.0.1:9", s => s.User = new UserInfo { IsInternalUser = true });
        var state = await MatrixStateTests.LoadAsync(_folder);
        Services.AddSingleton(state);
        await state.AddAccountsAsync([
            .. Enumerable.Range(0, 3).Select(_ => new MatrixAccount { Platform = SocialPlatform.TikTok, LoginStatus = SocialLoginStatus.LoggedIn }),
            .. Enumerable.Range(0, 2).Select(_ => new MatrixAccount { Platform = SocialPlatform.TikTok, LoginStatus = SocialLoginStatus.Expired })]);
        AccountFilterCondition? condition = null;
        var sider = Render<AccountFilterSider>(p => p
            .Add(x => x.Condition, new AccountFilterCondition())
            .Add(x => x.ConditionChanged, c => condition = c));
        string Count(string label) => sider.FindAll("button").Single(x => x.TextContent.Contains(label)).TextContent.Replace(label, "").Trim();

        Assert.Equal("5", Count("TikTok"));
        sider.FindAll("button").Single(x => x.TextContent.Contains(SocialLoginStatus.LoggedIn.ToDisplayText())).Click();

        Assert.Equal(SocialLoginStatus.LoggedIn, condition!.LoginStatus);
        Assert.Equal("3", Count("TikTok"));
        Assert.Equal("3", Count(SocialLoginStatus.LoggedIn.ToDisplayText()));
        Assert.Equal("2", Count(SocialLoginStatus.Expired.ToDisplayText()));
    }
}
