using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Business;
using Norvilio.SocialSdk;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Stores;

/// <summary>
/// The matrix database (SQLite under the system data folder): accounts, environments, proxies, tags and businesses.
/// </summary>
public class MatrixDbContext(DbContextOptions<MatrixDbContext> options) : DbContext(options)
{
    public DbSet<MatrixAccount> Accounts => Set<MatrixAccount>();

    public DbSet<MatrixBrowser> Browsers => Set<MatrixBrowser>();

    public DbSet<MatrixProxy> Proxies => Set<MatrixProxy>();

    public DbSet<MatrixTag> Tags => Set<MatrixTag>();

    public DbSet<BusinessScope> BusinessScopes => Set<BusinessScope>();

    /// <summary>
    /// Languages are kept by their names.
    /// </summary>
    private static readonly JsonSerializerOptions BusinessJsonOptions = new() { Converters = { new CultureInfoJsonConverter() } };

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<MatrixAccount>(entity =>
        {
            entity.Property(x => x.Platform).HasConversion(x => x.Id, x => SocialPlatform.GetPlatform(x));
            entity.Property(x => x.ExtensionData).HasJsonConversion(true);
            entity.Property(x => x.CookiesCache).HasJsonConversion(true);
            entity.Ignore(x => x.Tags);
        });
        modelBuilder.Entity<MatrixBrowser>(entity =>
        {
            entity.Ignore(x => x.Tags);
            entity.Ignore(x => x.Proxy);
            entity.Ignore(x => x.LinkedAccounts);
        });
        modelBuilder.Entity<BusinessScope>(entity =>
        {
            entity.Property(x => x.Regions).HasJsonConversion();
            entity.Property(x => x.Languages).HasJsonConversion(BusinessJsonOptions);
            entity.Property(x => x.TextTemplates).HasJsonConversion(BusinessJsonOptions);
            entity.Property(x => x.MediaFolders).HasJsonConversion();
        });
    }
}

internal sealed class CultureInfoJsonConverter : JsonConverter<CultureInfo>
{
    public override CultureInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => CultureInfo.GetCultureInfo(reader.GetString() ?? string.Empty);

    public override void Write(Utf8JsonWriter writer, CultureInfo value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.Name);
}
