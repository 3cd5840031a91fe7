using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework;

/// <summary>
/// Accounts of the built-in demo (virtual) platform. It connects to no real network: the accounts
/// are generated here, signed in from the start, with a drawn avatar in the avatar folder.
/// </summary>
public static class MatrixVirtualAccounts
{
    private static readonly string[] FamilyNames = ["王", "李", "张", "刘", "陈", "杨", "赵", "黄", "周", "吴", "林", "何"];
    private static readonly string[] GivenNames = ["子涵", "欣怡", "浩然", "梓萱", "宇轩", "思远", "雨桐", "俊杰", "一诺", "晨曦", "嘉怡", "明轩"];
    private static readonly string[] Colors = ["#0f6cbd", "#c50f1f", "#107c10", "#8764b8", "#ca5010", "#038387", "#4f6bed", "#986f0b"];

    public static async Task CreateVirtualAccountsAsync(this MatrixState state, int count)
    {
        var accounts = new List<MatrixAccount>();
        Directory.CreateDirectory(state.Options.AvatarDirectory);
        for (var i = 0; i < count; i++)
        {
            var id = Guid.NewGuid();
            var name = FamilyNames[Random.Shared.Next(FamilyNames.Length)] + GivenNames[Random.Shared.Next(GivenNames.Length)];
            var avatar = Path.Combine(state.Options.AvatarDirectory, $"{id}.svg");
            await File.WriteAllTextAsync(avatar,
                $"""<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 64 64"><rect width="64" height="64" fill="{Colors[Random.Shared.Next(Colors.Length)]}"/><text x="32" y="42" font-size="28" text-anchor="middle" fill="#fff">{name[^1]}</text></svg>""")
                .ConfigureAwait(false);
            accounts.Add(new MatrixAccount
            {
                Id = id,
                Platform = SocialPlatform.Demo,
                RawId = Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString(),
                Username = $"virtual_{id.ToString("N")[..8]}",
                // The virtual site keeps its own session: the account's tasks sign in with this.
                Password = Convert.ToHexString(Guid.NewGuid().ToByteArray())[..12],
                Name = name,
                AvatarUrl = $"/avatars/{id}.svg",
                LoginStatus = SocialLoginStatus.LoggedIn,
                // The virtual site starts with this user, signed in under this name.
                ExtensionData = { ["virtual.name"] = name },
            });
        }
        await state.AddAccountsAsync(accounts).ConfigureAwait(false);
    }
}
