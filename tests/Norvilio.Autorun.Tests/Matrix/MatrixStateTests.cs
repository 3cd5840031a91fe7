using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Tests.Matrix;

public class MatrixStateTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("matrix").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    internal static async Task<MatrixState> LoadAsync(string folder)
    {
        var services = new ServiceCollection()
            .AddLogging()
            .AddMatrix(o =>
            {
                o.UserDataDirectory = Path.Combine(folder, "userdata");
                o.ScreenshotDirectory = Path.Combine(folder, "screenshots");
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
}
