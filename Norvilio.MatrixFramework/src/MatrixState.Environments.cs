using System.IO.Compression;
using System.Text.Json;
using Norvilio.MatrixFramework.Browser;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework;

/// <summary>
/// Export and import of a browser environment: a zip with <c>environment.json</c> (the
/// environment and its accounts) and <c>userdata/</c> (its browser profile), kept in the exports
/// folder under the data folder.
/// </summary>
public partial class MatrixState
{
    private record EnvironmentPackage(string? Name, List<EnvironmentPackageAccount> Accounts);

    private record EnvironmentPackageAccount(
        SocialPlatformId PlatformId, string? RawId, string? Username, string? Password, string? TwoFactorCode,
        string? Name, string? RemarkName, string? AvatarUrl, SocialLoginStatus LoginStatus,
        MatrixAccountWeightLevel WeightLevel, Dictionary<string, string> ExtensionData, List<MatrixCookie>? CookiesCache);

    public string ExportDirectory => Path.Combine(
        Options.UserDataDirectory ?? throw new InvalidOperationException("未设置数据存储位置"), "exports");

    /// <summary>
    /// Writes the environment (window closed first) to a new zip in the exports folder.
    /// </summary>
    public async Task<string> ExportBrowserAsync(MatrixBrowser browser)
    {
        await browser.CloseWindowAsync().ConfigureAwait(false);
        Directory.CreateDirectory(ExportDirectory);
        var path = Path.Combine(ExportDirectory, $"{browser.Id:N}-{DateTime.Now:yyyyMMddHHmmss}.zip");
        var package = new EnvironmentPackage(browser.Name, browser.LinkedAccounts.Select(x => new EnvironmentPackageAccount(
            x.Platform.Id, x.RawId, x.Username, x.Password, x.TwoFactorCode, x.Name, x.RemarkName, x.AvatarUrl,
            x.LoginStatus, x.WeightLevel, x.ExtensionData, x.CookiesCache)).ToList());

        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        await using (var stream = zip.CreateEntry("environment.json").Open())
            await JsonSerializer.SerializeAsync(stream, package).ConfigureAwait(false);
        if (Directory.Exists(browser.UserDataFolder))
        {
            foreach (var file in Directory.EnumerateFiles(browser.UserDataFolder, "*", SearchOption.AllDirectories))
                zip.CreateEntryFromFile(file, "userdata/" + Path.GetRelativePath(browser.UserDataFolder, file).Replace('\\', '/'));
        }
        return path;
    }

    /// <summary>
    /// Adds the environment of an exported zip as a new environment, with its accounts.
    /// </summary>
    public async Task<MatrixBrowser> ImportBrowserAsync(string path)
    {
        var temp = Path.Combine(ExportDirectory, $"import-{Guid.NewGuid():N}");
        try
        {
            ZipFile.ExtractToDirectory(path, temp);
            EnvironmentPackage package;
            await using (var stream = File.OpenRead(Path.Combine(temp, "environment.json")))
                package = (await JsonSerializer.DeserializeAsync<EnvironmentPackage>(stream).ConfigureAwait(false))!;

            var browser = await AddBrowserAsync(package.Name).ConfigureAwait(false);
            if (Directory.Exists(Path.Combine(temp, "userdata")))
                Directory.Move(Path.Combine(temp, "userdata"), browser.UserDataFolder);
            await AddAccountsAsync(package.Accounts.Select(x => new MatrixAccount
            {
                Platform = SocialPlatform.GetPlatform(x.PlatformId),
                RawId = x.RawId,
                Username = x.Username,
                Password = x.Password,
                TwoFactorCode = x.TwoFactorCode,
                Name = x.Name,
                RemarkName = x.RemarkName,
                AvatarUrl = x.AvatarUrl,
                LoginStatus = x.LoginStatus,
                WeightLevel = x.WeightLevel,
                ExtensionData = x.ExtensionData,
                CookiesCache = x.CookiesCache,
                Browser = browser,
            })).ConfigureAwait(false);
            return browser;
        }
        finally
        {
            if (Directory.Exists(temp))
                Directory.Delete(temp, true);
        }
    }
}
