using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.AI;
using Norvilio.AI.Client;
using Norvilio.Identity;
using SourceGeneration.ActionDispatcher;
using StandIn.Server;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.AI;

public class AIClientTests : IAsyncLifetime
{
    WebApplication _server = null!;
    ServiceProvider _services = null!;

    /// <summary>Starts a stand-in server and adds the AI client of a user signed in to it.</summary>
    internal static async Task<WebApplication> AddAIClientAsync(IServiceCollection services)
    {
        var server = ServerApp.Create(["--urls", "http://127.0.0.1:0"]);
        await server.StartAsync();
        var store = server.Services.GetRequiredService<Store>();
        store.SignUp("ai@example.com", "abc123", store.SendCode("ai@example.com", 1), null);
        var token = store.SignIn("password", "ai@example.com", "abc123", Guid.NewGuid(), null, 1).AccessToken;
        services.AddLogging().AddCompositeLocalization().AddActionDispatcher().AddApiErrorHandler();
        services.AddIdentityClient(o => o.BaseAddress = server.Urls.First(), s => s.AccessToken = token);
        services.AddAIClient(o => o.BaseAddress = server.Urls.First());
        return server;
    }

    public async Task InitializeAsync()
    {
        var services = new ServiceCollection();
        _server = await AddAIClientAsync(services);
        _services = services.BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await _services.DisposeAsync();
        await _server.DisposeAsync();
    }

    [Fact]
    public async Task AnswersComeFromTheRequestAndSearchTermsStream()
    {
        var ai = _services.GetRequiredService<IAIService>();
        var topic = "LED display factory, outdoor screens";
        var supplier = await ai.BloggerMatchAsync(new() { TopicDescription = topic, BusinessMode = BusinessMode.B2B, Nickname = "LED display factory", Bio = "outdoor screens wholesale" });
        var reviewer = await ai.BloggerMatchAsync(new() { TopicDescription = topic, BusinessMode = BusinessMode.B2B, Nickname = "LED display reviews", Bio = "outdoor screens tested" });
        var cook = await ai.BloggerMatchAsync(new() { TopicDescription = topic, Nickname = "Street food", Bio = "tasting noodles" });
        Assert.Equal(100, supplier.Value);
        Assert.Equal(79, reviewer.Value);
        Assert.Equal(0, cook.Value);

        var terms = await ai.GenerateSearchTermsAsync(new() { TopicDescription = "LED 显示屏，outdoor screens and LED walls。户外广告" }, default)
            .Select(x => (x.Keyword, x.Language)).ToListAsync();
        Assert.Equal([("LED 显示屏", "zh"), ("outdoor screens", "en"), ("LED walls", "en"), ("户外广告", "zh")], terms);
        Assert.Equal("FR", (await ai.BloggerRegionRecognizeAsync(new() { Bio = "Bakery in Lyon, France" })).Value);
    }
}
