using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.Identity;
using StandIn.Server;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.Identity;

public class AuthClientTests : IAsyncLifetime
{
    WebApplication _server = null!;
    ServiceProvider _services = null!;

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        var services = new ServiceCollection();
        services.AddLogging().AddCompositeLocalization();
        services.AddApiErrorHandler();
        services.AddIdentityClient(options => options.BaseAddress = _server.Urls.First());
        _services = services.BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await _services.DisposeAsync();
        await _server.DisposeAsync();
    }

    [Fact]
    public async Task SignInFailsWithAWrongPasswordAndSucceedsWithTheRightOne()
    {
        var store = _server.Services.GetRequiredService<Store>();
        store.SignUp("user@example.com", "abc123", store.SendCode("user@example.com", 1), null);
        var client = _services.GetRequiredService<AuthClient>();
        var request = new AuthTokenRequest
        {
            GrantType = AuthGrantTypes.Password,
            UserName = "user@example.com",
            Password = "abc124",
            DeviceId = Guid.NewGuid(),
        };

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetAccessTokenAsync(request));
        Assert.Equal("用户名或密码错误", error.Message);

        request.Password = "abc123";
        var credentials = await client.GetAccessTokenAsync(request);
        var info = await client.GetUserBrandInfoAsync();
        Assert.Equal("user@example.com", info.User.UserName);
        Assert.Empty(info.User.Subscriptions);
        Assert.False(info.User.IsTrialed || info.User.IsInternalUser);

        await client.RevokeAccessTokenAsync();
        await Assert.ThrowsAsync<ApiException>(() => client.RefreshAccessTokenAsync(credentials));
    }
}
