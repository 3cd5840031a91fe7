using Norvilio.Identity;
using Microsoft.Extensions.Configuration;
using System.Text.Json;

namespace Norvilio.Components;

/// <summary>
/// The hybrid app's settings: <c>appsettings.json</c> beside the program, then the command line
/// (<c>--ServerAddress=http://…</c>, <c>--Brand:Name=…</c>).
/// </summary>
public class HybridConfiguration
{
    /// <summary>The maker's server: identity, event bus, notifications, assets, AI, OneSite, social data.</summary>
    public string ServerAddress { get; set; } = "http://127.0.0.1:5080";

    /// <summary>The object storage server.</summary>
    public string OmniAddress { get; set; } = "http://127.0.0.1:5080";

    /// <summary>The CDN of the stored files (thumbnails and media).</summary>
    public string CdnAddress { get; set; } = "http://127.0.0.1:5080";

    /// <summary>The face recognition server.</summary>
    public string FaceRecognitionAddress { get; set; } = "http://127.0.0.1:5080/api/v3/";

    public bool Debug { get; set; }

    /// <summary>Where the accounts' data lives; null until the user picks it.</summary>
    public string? UserDataFolder { get; set; }

    /// <summary>The app's own data (databases, assets, the WebView's profile).</summary>
    public string SystemDataFolder { get; set; } = null!;

    /// <summary>The sign-in; unset in the settings, the one kept in <see cref="CredentialsPath"/> by the last run.</summary>
    public AuthCredentials? Credentials { get; set; }

    public string CredentialsPath => Path.Combine(SystemDataFolder, "credentials.json");

    public BrandInfo Brand { get; set; } = new() { Name = "Norvilio" };

    public static HybridConfiguration GetConfiguration(string name, string[] args)
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: true)
            .AddCommandLine(args)
            .Build()
            .Get<HybridConfiguration>() ?? new();
        configuration.SystemDataFolder ??= Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Norvilio", name);
        if (configuration.Credentials is null && File.Exists(configuration.CredentialsPath))
        {
            configuration.Credentials = JsonSerializer.Deserialize<AuthCredentials>(File.ReadAllText(configuration.CredentialsPath));
        }
        return configuration;
    }

    /// <summary>Keeps the sign-in for the next run.</summary>
    public void SaveCredentials(AuthCredentials? credentials)
    {
        Directory.CreateDirectory(SystemDataFolder);
        File.WriteAllText(CredentialsPath, JsonSerializer.Serialize(credentials));
    }
}
