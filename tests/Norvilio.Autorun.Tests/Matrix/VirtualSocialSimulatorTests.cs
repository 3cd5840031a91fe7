using Lantern.AsService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Web.WebView2.Core;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.Tracer;

namespace Norvilio.Autorun.Tests.Matrix;

[Collection("browser")]
public class VirtualSocialSimulatorTests
{
    private sealed class Context(BrowserSimulator browser, SimulationAccountCredential credential) : ISimulationContext
    {
        public Dictionary<string, string> ExtensionData { get; } = [];
        public void Screenshot() { }
        public Task ScreenshotAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public BrowserSimulator? Browser => browser;
        public IStringLocalizer? Localizer => null;
        public ITraceLogger? Tracer { get; } = new TraceBlock("test");
        public SimulationAccountCredential? AccountCredential { get; set; } = credential;
        public IServiceProvider? Services => null;
    }

    [Fact]
    public async Task VirtualPlatformSignsInAndEditsTheProfileInItsOwnPage()
    {
        var environment = await CoreWebView2Environment.CreateAsync(null, null,
            new CoreWebView2EnvironmentOptions { AdditionalBrowserArguments = "--headless" });
        var controller = await environment.CreateCoreWebView2ControllerAsync(IntPtr.Zero);
        var outside = new List<string>();
        controller.CoreWebView2.WebResourceResponseReceived += (_, e) => outside.Add(e.Request.Uri);
        try
        {
            var context = new Context(new BrowserSimulator(controller.CoreWebView2), new() { Username = "demo", Password = "pw" });
            var simulator = new ServiceCollection().AddSocailAutomationServices().BuildServiceProvider()
                .GetRequiredService<ISocialSimulatorFactory>().Create(SocialPlatformId.Virtual, context);

            Assert.Null(await simulator.GetLoginUserAsync(default));
            var user = await simulator.LoginAsync(default);
            Assert.Equal("demo", user!.Username);
            Assert.False(string.IsNullOrEmpty(user.Name));

            await simulator.UpdateProfileAsync(null, "Ada", "Lovelace", "bio", default);
            await simulator.UpdateAvatarAsync(null, null, default);
            var updated = await simulator.GetLoginUserAsync(default);
            Assert.Equal(("Ada Lovelace", "bio", user.Id), (updated!.Name, updated.Bio, updated.Id));
            Assert.StartsWith("data:image/svg+xml", updated.AvatarUrl);

            await context.Browser!.EvaluateAsync<object?>("virtualSocial.logout()");
            context.AccountCredential = new() { Username = "demo", Password = "wrong" };
            Assert.Null(await simulator.LoginAsync(default));
            Assert.All(outside.Where(x => !x.StartsWith("data:")), x => Assert.StartsWith("https://virtual.social.local/", x));
        }
        finally
        {
            controller.Close();
        }
    }
}
