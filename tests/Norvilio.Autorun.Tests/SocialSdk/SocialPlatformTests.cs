using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Norvilio.SocialSdk.Unofficial.TikTok;
using StandIn.Server;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Autorun.Tests.SocialSdk;

/// <summary>
/// The stand-in server, with the program pointed at it as its https proxy (as https_proxy and the certificate
/// setting do for the program): the unofficial clients' handlers and the browsers' flags.
/// </summary>
public sealed class SocialPlatformFixture : IAsyncLifetime
{
    public WebApplication Server { get; } = ServerApp.Create(["--urls", "http://127.0.0.1:0"]);
    public string Folder { get; } = Directory.CreateTempSubdirectory("social").FullName;
    public string Url => Server.Urls.First();

    public async Task InitializeAsync() => await Server.StartAsync();

    public async Task DisposeAsync()
    {
        await Server.DisposeAsync();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }

    public IServiceCollection AddClients(IServiceCollection services)
    {
        Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", $"--headless --proxy-server={Url} --ignore-certificate-errors");
        return services.AddSocialDataClient(Url).AddSocialUnofficialClient(() => Folder)
            .ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => Configure((SocketsHttpHandler)b.PrimaryHandler)));
    }

    SocketsHttpHandler Configure(SocketsHttpHandler handler)
    {
        var thumbprint = Server.Services.GetRequiredService<SocialSites>().Certificate.Thumbprint;
        handler.Proxy = new WebProxy(Url);
        handler.SslOptions.RemoteCertificateValidationCallback = (_, certificate, _, _) => certificate?.GetCertHashString() == thumbprint;
        return handler;
    }

    /// <summary>Signs up on the site's sign-in page as a user would; returns the cookies it set.</summary>
    public async Task<string> SignInAsync(string host, string username, string name)
    {
        using var http = new HttpClient(Configure(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = false }));
        http.DefaultRequestHeaders.AcceptLanguage.ParseAdd("ja-JP");
        using var response = await http.PostAsync($"https://{host}/login",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = username, ["name"] = name, ["password"] = "pw" }));
        return string.Join("; ", response.Headers.GetValues("Set-Cookie").Select(x => x.Split(';')[0]));
    }
}

// The browsers take their flags from one process-wide variable (WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS),
// so the classes that start browsers run one at a time.
[Collection("browser")]
public class SocialPlatformTests(SocialPlatformFixture fixture) : IClassFixture<SocialPlatformFixture>
{
    IServiceProvider Services { get; } = fixture.AddClients(new ServiceCollection()).BuildServiceProvider();

    IUnofficialApiClient Client(SocialPlatformId platform) => Services.GetRequiredService<UnofficialApiClientFactory>().Create(platform);

    [Fact]
    public async Task TikTokStatusRefreshReadsTheSignedInUserFromTheHomePageOrElseTheApi()
    {
        var services = fixture.AddClients(new ServiceCollection()).AddLogging().AddActionDispatcher().AddSocailAutomationServices()
            .AddMatrix(o => o.UserDataDirectory = Path.Combine(fixture.Folder, "userdata"))
            .AddMatrixDbContext(fixture.Folder).BuildServiceProvider();
        var state = services.GetRequiredService<MatrixState>();
        await state.LoadAsync();
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.TikTok }]);
        var account = state.Accounts[0];
        // The user signs in by hand in the account's environment.
        var page = await account.Browser!.OpenSimulatorAsync();
        await page.NavigateAsync("https://www.tiktok.com/login");
        await page.EvaluatePromiseAsync("() => fetch('/login', { method: 'POST', body: new URLSearchParams({ username: 'ann', name: 'Ann Lee', password: 'pw' }) })", default);

        await state.TaskState.ExecuteAsync(new SocialSimulateLoginStatusRefreshTask(account));

        Assert.Equal((SocialLoginStatus.LoggedIn, "ann", "Ann Lee", "https://www.tiktok.com/avatar/ann.svg"),
            (account.LoginStatus, account.Username, account.Name, account.AvatarUrl));
        await page.NavigateAsync("https://www.tiktok.com/logout");
        await state.TaskState.ExecuteAsync(new SocialSimulateLoginStatusRefreshTask(account));
        Assert.Equal(SocialLoginStatus.Expired, account.LoginStatus);

        // Cookies imported into the account while its page shows nobody: the API answers with them.
        var cookie = (await fixture.SignInAsync("www.tiktok.com", "eve", "Eve Ono")).Split('=', 2);
        await account.Browser.ImportCookiesAsync([new MatrixCookie { Name = cookie[0], Value = cookie[1], Domain = "www.tiktok.com" }]);
        await state.TaskState.ExecuteAsync(new SocialSimulateLoginStatusRefreshTask(account));
        Assert.Equal((SocialLoginStatus.LoggedIn, "Eve Ono"), (account.LoginStatus, account.Name));
    }

    [Fact]
    public async Task TikTokSearchPagesThroughTheUsersOfItsTermAndTheirLists()
    {
        var client = (TikTokUnofficialApiClient)Client(SocialPlatformId.TikTok);
        var pages = await client.SearchAsync(new UnofficialApiSearchOptions { SearchTerm = " coffee beans " }).ToListAsync();

        Assert.All(pages, x => Assert.True(x.IsOk));
        Assert.Equal([true, false], pages.Select(x => x.Value.HasMore).Distinct());
        var users = pages.SelectMany(x => x.Value.Items).Select(x => x.User).ToList();
        Assert.InRange(users.Count, 24, 47);
        Assert.All(users, x => Assert.Contains("coffee beans", x.Bio));
        Assert.Equal(users.Count, users.DistinctBy(x => x.Id).Count());

        var followings = await client.GetUserFollowingsAsync(users[0]).ToListAsync();
        Assert.Contains(followings.SelectMany(x => x.Value.Items), x => users.Any(u => u.Id == x.Id));
        Assert.Empty(await client.GetUserFriendsAsync(new UnofficialUserIdentifier { SecureId = "nobody" }).ToListAsync());
    }

    [Fact]
    public async Task TikTokUserInfoByNameOrSecureIdByCookieAndRegion()
    {
        var cookie = await fixture.SignInAsync("www.tiktok.com", "bea", "Bea Ito");
        var client = Client(SocialPlatformId.TikTok);

        var user = (await client.GetUserInfoAsync(new UnofficialUserIdentifier { Username = "bea" })).Value;
        Assert.Equal(("bea", "Bea Ito", "https://www.tiktok.com/avatar/bea.svg"), (user.Username, user.Name, user.AvatarUrl));
        Assert.Equal(user.Id, (await client.GetUserInfoAsync(new UnofficialUserIdentifier { SecureId = user.SecureId })).Value.Id);
        var unknown = await client.GetUserInfoAsync(new UnofficialUserIdentifier { Username = "nobody" });
        Assert.True(unknown.IsOk);
        Assert.Null(unknown.Value);

        Assert.Equal(UnofficialApiErrorCode.AccountCookieInvalid, (await client.GetUserInfoAsync()).Error.Code);
        client.SetCookie(cookie);
        Assert.Equal(user.Id, (await client.GetUserInfoAsync()).Value.Id);
        client.SetCookie("sessionid=stale");
        Assert.Equal(UnofficialApiErrorCode.AccountCookieInvalid, (await client.GetUserInfoAsync()).Error.Code);

        var region = await Services.GetRequiredService<SocialDataClient>().GetTikTokUserRegionAsync(user.Id, default);
        Assert.Equal(("JP", "ja"), (region!.Region, region.Language));
    }

    [Fact]
    public async Task XUserInfoAnswersTheSignedInSessionWithItsCsrfToken()
    {
        await fixture.SignInAsync("x.com", "carol", "Carol Diaz");
        var client = Client(SocialPlatformId.X);
        client.SetCookie(await fixture.SignInAsync("x.com", "dan", "Dan"));

        var carol = (await client.GetUserInfoAsync(new UnofficialUserIdentifier { Username = "carol" })).Value;
        Assert.Equal(("carol", "Carol Diaz", "https://x.com/avatar/carol.svg"), (carol.Username, carol.Name, carol.AvatarUrl));
        Assert.True(carol.Id > 0 && carol.JoinedAt > 0);
        Assert.Null((await client.GetUserInfoAsync(new UnofficialUserIdentifier { Username = "nobody" })).Value);

        var noCsrf = Client(SocialPlatformId.X);
        noCsrf.SetCookie(client.Cookie!.Split("; ")[0]);
        Assert.Equal(UnofficialApiErrorCode.AccountCookieInvalid, (await noCsrf.GetUserInfoAsync(new UnofficialUserIdentifier { Username = "carol" })).Error.Code);
    }

    [Fact]
    public void TikTokPageContentGivesTheSignedInUserOrNothing()
    {
        var client = Client(SocialPlatformId.TikTok);
        string Page(string data) => $"<html><body><script id=\"__UNIVERSAL_DATA_FOR_REHYDRATION__\" type=\"application/json\">{data}</script></body></html>";

        var user = client.ExtractUserInfoFromPageContent(Page("""
            {"__DEFAULT_SCOPE__":{"webapp.app-context":{"user":{"uid":"6801","secUid":"MS4w","uniqueId":"ann","nickName":"Ann","avatarUri":["https://a/1.jpg"]}}}}
            """), throwOnError: false).Value;
        Assert.Equal((6801L, "MS4w", "ann", "Ann", "https://a/1.jpg"), (user.Id, user.SecureId, user.Username, user.Name, user.AvatarUrl));
        Assert.Null(client.ExtractUserInfoFromPageContent(Page("""{"__DEFAULT_SCOPE__":{"webapp.app-context":{"language":"en"}}}"""), false).Value);
        Assert.Null(client.ExtractUserInfoFromPageContent("<html><body>TikTok</body></html>", false).Value);
        Assert.Equal(UnofficialApiErrorCode.InvalidContent, client.ExtractUserInfoFromPageContent(Page("{"), false).Error.Code);
        Assert.ThrowsAny<System.Text.Json.JsonException>(() => client.ExtractUserInfoFromPageContent(Page("{"), true));
    }

    [Fact]
    public void UserIdentifiersTellNamesFromIds()
    {
        static string Show(List<UnofficialUserIdentifier> list) => string.Join(" ", list.Select(x => x.Username is { } name ? "@" + name : x.Id.ToString()));
        const string text = "@ann, #42，bob\nBOB\n123\n0\n@\n#x\nANN\r\n#0";

        Assert.Equal("@ann 42 @bob 123 @ANN 0", Show(UnofficialUserIdentifier.Parse(text)));
        Assert.Equal("@ann @#42 @bob @123 @0 @#x @ANN @#0", Show(UnofficialUserIdentifier.ParseUsernames(text)));
        Assert.Equal("42 123 0", Show(UnofficialUserIdentifier.ParseUserIds(text)));
    }
}
