using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Autorun.Tests.Matrix;

[Collection("browser")]
public class VirtualAccountTaskTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("tasks").FullName;

    public void Dispose()
    {
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }

    [Fact]
    public async Task AccountTasksRunOnTheVirtualPlatform()
    {
        Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", "--headless");
        var services = new ServiceCollection().AddLogging().AddActionDispatcher()
            .AddMatrix(o =>
            {
                o.UserDataDirectory = Path.Combine(_folder, "userdata");
                o.ScreenshotDirectory = Path.Combine(_folder, "screenshots");
                o.AvatarDirectory = Path.Combine(_folder, "avatars");
            })
            .AddMatrixDbContext(_folder)
            .AddSocailAutomationServices()
            .BuildServiceProvider();
        var state = services.GetRequiredService<MatrixState>();
        await state.LoadAsync();
        await state.AddAccountsAsync([
            new MatrixAccount { Platform = SocialPlatform.Demo, Username = "demo", Password = "pw" },
            new MatrixAccount { Platform = SocialPlatform.Demo, Username = "nopassword" }]);
        var account = state.Accounts[0];
        var scheduler = state.TaskState;
        async Task<MatrixTask> RunAsync(MatrixTask task)
        {
            await scheduler.ExecuteAsync(task);
            Assert.True(task.Status == MatrixTaskStatus.Completed, task.Exception?.ToString());
            return task;
        }

        await RunAsync(new SocialSimulateLoginStatusRefreshTask(account));
        Assert.Equal(SocialLoginStatus.Initial, account.LoginStatus);

        await RunAsync(new SocialSimulateLoginTask(account, true));
        Assert.Equal((SocialLoginStatus.LoggedIn, false, null), (account.LoginStatus, account.IsRunning, account.CurrentTask));
        Assert.False(string.IsNullOrEmpty(account.Name));
        Assert.True(File.Exists(account.Browser!.ScreenshotPath) && account.Browser.ScreenshotAt > 0);

        await RunAsync(new SocialSetNameTask(account, "New Name"));
        Assert.Equal("New Name", account.Name);
        await RunAsync(new SocialBrowserUpdateProfileTask(account, null!, "Ada", "Lovelace", "bio"));
        Assert.Equal("Ada Lovelace", account.Name);

        var png = Path.Combine(_folder, "a.png");
        await File.WriteAllBytesAsync(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII="));
        await RunAsync(new SocialBrowserUpdateAvatarTask(account, png, []));
        Assert.StartsWith("data:image/png;base64,", account.AvatarUrl);

        await RunAsync(new SocialSimulateApiAuthorizeTask(account));
        await RunAsync(new TestTask(account));

        var failed = new SocialSimulateLoginTask(state.Accounts[1], false);
        await scheduler.ExecuteAsync(failed);
        Assert.Equal(MatrixTaskStatus.Failed, failed.Status);
        Assert.True(state.Accounts[1].HasError);
        Assert.Contains("失败", state.Accounts[1].TaskStatusText);

        // A generated virtual account and its site agree from the start: signed in, under the account's name.
        await state.CreateVirtualAccountsAsync(1);
        var generated = state.Accounts.Single(x => x.Username!.StartsWith("virtual_"));
        var name = generated.Name;
        foreach (var task in new MatrixTask[] { new SocialSimulateLoginStatusRefreshTask(generated), new SocialSimulateLoginTask(generated, false) })
        {
            await RunAsync(task);
            Assert.Equal((SocialLoginStatus.LoggedIn, name), (generated.LoginStatus, generated.Name));
        }

        await using var log = await services.GetRequiredService<IDbContextFactory<MatrixLogDbContext>>().CreateDbContextAsync();
        Assert.Equal(8, await log.TaskLogs.CountAsync(x => x.AccountId == account.Id));
    }
}
