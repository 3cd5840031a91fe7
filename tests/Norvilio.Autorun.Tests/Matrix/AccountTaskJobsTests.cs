using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components.Tasks;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Components.Tasks;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.Tracer;

namespace Norvilio.Autorun.Tests.Matrix;

[Collection("browser")]
public class AccountTaskJobsTests : BunitContext
{
    private readonly string _folder = Directory.CreateTempSubdirectory("jobs").FullName;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }

    private async Task<MatrixState> LoadAsync()
    {
        Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", "--headless");
        return await AccountPageTests.AddServicesAsync(this, _folder);
    }

    private static async Task WaitAsync(MatrixState state)
    {
        while (state.TaskState.RunningTasks.Count > 0)
            await Task.Delay(50);
    }

    [Fact]
    public async Task SignInAndRefreshShowTheirTraceInTheConsoleAndTheirLogOnTheDetail()
    {
        var state = await LoadAsync();
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.Demo, Username = "demo", Password = "pw" }]);
        var account = state.Accounts[0];
        var detail = Render<AccountDetail>(p => p.Add(x => x.Id, account.Id.ToString()));

        account.ExecuteLoginTask();
        await WaitAsync(state);
        account.ExecuteLoginStatusRefreshTask();
        await WaitAsync(state);

        Assert.Equal(SocialLoginStatus.LoggedIn, account.LoginStatus);
        var blocks = state.Services.GetRequiredService<TraceConsole>().Entries.ToList();
        Assert.Equal(2, blocks.Count);
        Assert.All(blocks, x => Assert.Equal(TraceStatus.Completed, x.Status));
        // The open detail follows the account: the name the sign-in read.
        detail.WaitForAssertion(() => Assert.Equal(account.Name, detail.Find(".text-xl").TextContent));
        await detail.InvokeAsync(() => detail.FindComponent<FluentTabs>().Instance.ActiveTabIdChanged.InvokeAsync("log"));
        detail.WaitForAssertion(() => Assert.Equal(blocks.Select(x => x.Label).Order(),
            detail.FindComponent<TaskLogView>().FindAll(".font-semibold").Select(x => x.TextContent).Order()));
    }

    [Fact]
    public async Task BatchProfileAndAvatarChangesReachEveryAccount()
    {
        var state = await LoadAsync();
        await state.AddAccountsAsync([
            new MatrixAccount { Platform = SocialPlatform.Demo, Username = "a", Password = "pw" },
            new MatrixAccount { Platform = SocialPlatform.Demo, Username = "b", Password = "pw" }]);
        var accounts = state.Accounts.ToHashSet();
        foreach (var account in accounts)
            account.ExecuteLoginTask();
        await WaitAsync(state);
        var png = Path.Combine(_folder, "a.png");
        await File.WriteAllBytesAsync(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII="));

        await state.TaskState.ExecuteAsync(new UpdateProfileParameters { Accounts = accounts, Name = "Amy", NameSuffixBits = 2 }.CreateTask()!);
        await state.TaskState.ExecuteAsync(new UpdateAvatarParameters { Accounts = accounts, Files = [png] }.CreateTask()!);

        Assert.All(accounts, x => Assert.Matches("^Amy[0-9]{2}$", x.Name));
        Assert.NotEqual(state.Accounts[0].Name, state.Accounts[1].Name);
        Assert.All(accounts, x => Assert.StartsWith("data:image/png;base64,", x.AvatarUrl));
        Assert.Equal(2, (await MatrixStateTests.LoadAsync(_folder)).Accounts.Count(x => x.Name!.StartsWith("Amy")));

        // A name given only as first and last name, as Facebook takes it, is a change too.
        await state.TaskState.ExecuteAsync(new UpdateProfileParameters { Accounts = accounts, FirstName = "Ada", LastName = "Lovelace" }.CreateTask()!);
        Assert.All(accounts, x => Assert.Equal("Ada Lovelace", x.Name));
    }
}
