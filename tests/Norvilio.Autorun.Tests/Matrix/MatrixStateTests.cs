using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Autorun.Tests.Matrix;

public class MatrixStateTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("matrix").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    internal static async Task<MatrixState> LoadAsync(string folder)
    {
        var services = new ServiceCollection()
            .AddLogging().AddActionDispatcher().AddSocailAutomationServices()
            .AddMatrix(o =>
            {
                o.UserDataDirectory = Path.Combine(folder, "userdata");
                o.ScreenshotDirectory = Path.Combine(folder, "screenshots");
                o.AvatarDirectory = Path.Combine(folder, "avatars");
                o.XrayConfigurePath = Path.Combine(folder, "xray-config.json");
            })
            .AddMatrixDbContext(folder, "autorun")
            .BuildServiceProvider();
        var state = services.GetRequiredService<MatrixState>();
        await state.LoadAsync();
        return state;
    }

    [Fact]
    public async Task AddedAccountsComeBackWithTheirEnvironmentsAndTags()
    {
        var state = await LoadAsync(_folder);
        var tag = await state.AddTagAsync(" 主号 ", MatrixTagType.Account);
        await state.AddAccountsAsync([
            new MatrixAccount { Platform = SocialPlatform.Demo, Name = "a", TagIds = [tag.Id] },
            new MatrixAccount { Platform = SocialPlatform.TikTok, Username = "b" }]);

        var loaded = await LoadAsync(_folder);

        Assert.Equal(LoadState.Loaded, loaded.LoadState);
        var first = Assert.Single(loaded.Accounts, x => x.Name == "a");
        Assert.Equal(SocialPlatformId.Virtual, first.Platform.Id);
        Assert.Equal("主号", Assert.Single(first.Tags).Name);
        Assert.Equal("b", Assert.Single(loaded.Accounts, x => x != first).ToDisplayName());
        Assert.All(loaded.Accounts, x => Assert.Equal([x], x.Browser!.LinkedAccounts));
    }

    [Fact]
    public async Task DeletingAnAccountDeletesItsOwnEnvironmentAndData()
    {
        var state = await LoadAsync(_folder);
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.Demo, Name = "a" }]);
        var account = state.Accounts[0];
        Directory.CreateDirectory(account.Browser!.UserDataFolder);

        await account.DeleteAsync();

        Assert.Empty(state.Accounts);
        Assert.Empty(state.Browsers);
        Assert.False(Directory.Exists(account.Browser.UserDataFolder));
        Assert.Empty((await LoadAsync(_folder)).Browsers);
    }

    [Fact]
    public async Task TagAssociationsCountTaggedAccountsAndADeletedTagLeavesThem()
    {
        var state = await LoadAsync(_folder);
        var first = await state.AddTagAsync("x", MatrixTagType.Account);
        var second = await state.AddTagAsync("y", MatrixTagType.Account);
        await state.AddTagAsync("env", MatrixTagType.Browser);
        await state.AddAccountsAsync([
            new MatrixAccount { Platform = SocialPlatform.Demo, TagIds = [first.Id, second.Id] },
            new MatrixAccount { Platform = SocialPlatform.Demo, TagIds = [first.Id] }]);

        Assert.Equal([("x", 2), ("y", 1)], state.GetTagAssociations(MatrixTagType.Account).Select(x => (x.Tag.Name, x.Associations)));

        await state.DeleteTagAsync(first);

        Assert.All((await LoadAsync(_folder)).Accounts, x => Assert.DoesNotContain(first.Id, x.TagIds));
    }

    [Fact]
    public async Task BatchAndSingleEditsSurviveARestart()
    {
        var state = await LoadAsync(_folder);
        var tag = await state.AddTagAsync("t", MatrixTagType.Account);
        await state.AddAccountsAsync([.. Enumerable.Range(0, 3).Select(i => new MatrixAccount { Platform = SocialPlatform.Demo, Name = $"{i}", CreatedAt = i + 1 })]);

        await state.UpdateAsync(state.Accounts.Take(2), x => (x.WeightLevel, x.TagIds) = (MatrixAccountWeightLevel.Core, [tag.Id]));
        await state.UpdateAsync(state.Accounts[2], x => x.RemarkName = "r");

        Assert.Equal([(MatrixAccountWeightLevel.Core, "t", null), (MatrixAccountWeightLevel.Core, "t", null), (MatrixAccountWeightLevel.Unknown, null, "r")],
            (await LoadAsync(_folder)).Accounts.Select(x => (x.WeightLevel, x.Tags.SingleOrDefault()?.Name, x.RemarkName)));
    }

    [Fact]
    public async Task VirtualAccountsAreSignedInDemoAccountsWithTheirOwnEnvironmentAndAvatar()
    {
        var state = await LoadAsync(_folder);

        await state.CreateVirtualAccountsAsync(10);

        Assert.Equal(10, state.Accounts.Count);
        Assert.Equal(10, state.Browsers.Count);
        Assert.All(state.Accounts, x =>
        {
            Assert.Equal(SocialPlatformId.Virtual, x.Platform.Id);
            Assert.Equal(SocialLoginStatus.LoggedIn, x.LoginStatus);
            Assert.True(File.Exists(Path.Combine(_folder, "avatars", $"{x.Id}.svg")));
        });
    }

    [Fact]
    public async Task AnExportedEnvironmentImportsAsANewOneWithItsAccountsAndProfile()
    {
        var state = await LoadAsync(_folder);
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.TikTok, Username = "a", Password = "p" }]);
        var browser = state.Browsers[0];
        Directory.CreateDirectory(Path.Combine(browser.UserDataFolder, "Default"));
        await File.WriteAllTextAsync(Path.Combine(browser.UserDataFolder, "Default", "Cookies"), "c");

        var imported = await state.ImportBrowserAsync(await state.ExportBrowserAsync(browser));

        Assert.NotEqual(browser.Id, imported.Id);
        Assert.Equal("c", await File.ReadAllTextAsync(Path.Combine(imported.UserDataFolder, "Default", "Cookies")));
        var account = Assert.Single(imported.LinkedAccounts);
        Assert.Equal(("a", "p", SocialPlatformId.TikTok), (account.Username, account.Password, account.Platform.Id));
        Assert.Equal(2, (await LoadAsync(_folder)).Accounts.Count);
    }

    [Fact]
    public async Task AProxyWithCredentialsIsRoutedThroughTheProxyCoreAndADeletedOneLeavesItsEnvironmentsDirect()
    {
        var state = await LoadAsync(_folder);
        await state.AddProxyAsync(new MatrixProxy { Protocol = "socks5", Host = "10.0.0.2", Port = 1080, Username = "u", Password = "p" });
        var proxy = state.Proxies[0];
        var browser = await state.AddBrowserAsync();
        await state.UpdateAsync(browser, x => x.ProxyId = proxy.Id);

        var config = System.Text.Json.JsonDocument.Parse(await File.ReadAllTextAsync(Path.Combine(_folder, "xray-config.json"))).RootElement;
        Assert.Equal(proxy.LocalPort, config.GetProperty("inbounds")[0].GetProperty("port").GetInt32());
        Assert.Equal("u", config.GetProperty("outbounds")[0].GetProperty("settings").GetProperty("servers")[0].GetProperty("users")[0].GetProperty("user").GetString());

        await state.DeleteProxyAsync(proxy);

        Assert.Null((await LoadAsync(_folder)).Browsers.Single().ProxyId);
    }

    [Fact]
    public async Task ClearingTheBrowserCacheKeepsCookies()
    {
        var state = await LoadAsync(_folder);
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.Demo }]);
        var profile = Path.Combine(state.Browsers[0].UserDataFolder, "EBWebView", "Default");
        Directory.CreateDirectory(Path.Combine(profile, "Cache", "Cache_Data"));
        await File.WriteAllTextAsync(Path.Combine(profile, "Cookies"), "c");

        await state.ClearBrowserCacheAsync();

        Assert.False(Directory.Exists(Path.Combine(profile, "Cache")));
        Assert.True(File.Exists(Path.Combine(profile, "Cookies")));
    }

    [Fact]
    public async Task ImportedCookiesBecomeTheAccountsCacheAndExportAgain()
    {
        var state = await LoadAsync(_folder);
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.TikTok }]);
        var account = state.Accounts[0];

        await account.Browser!.ImportCookiesAsync([new MatrixCookie { Name = "sid", Value = "1", Domain = ".tiktok.com" }, new MatrixCookie { Name = "tt", Value = "2" }]);

        Assert.Equal("sid=1; tt=2", await (await LoadAsync(_folder)).Accounts[0].GetCookiesAsStringAsync());
        Assert.Equal(["sid", "tt"], (await account.Browser.GetAllCookiesAsync()).Select(x => x.Name));
    }
}
