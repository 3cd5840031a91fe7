using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Welrevel.GeoNames;
using Welrevel.GeoNames.Internal;

namespace Norvilio.Autorun.Tests.Common;

public class GeoNamesTests
{
    [Fact]
    public void CitiesOfACountryComeByPopulationUpToTheLimit()
    {
        File.Delete("geo.data");
        var provider = new ServiceCollection().AddGeoDataProvider().BuildServiceProvider();
        using (var db = provider.GetRequiredService<IDbContextFactory<GeoNameDbContext>>().CreateDbContext())
        {
            db.Database.EnsureCreated();
            GeoCityInfo City(string name, string cc, long population) => new()
            {
                Name = name, Asciiname = name, CountryCode = cc, Population = population,
                FeatureClass = "P", FeatureCode = "PPL", Timezone = "UTC",
            };
            db.Cities.AddRange(City("Lyon", "FR", 500), City("Paris", "FR", 2000), City("Nice", "FR", 300), City("Rome", "IT", 2800));
            db.SaveChanges();
        }

        var cities = provider.GetRequiredService<IGeoCityProvider>();
        Assert.Equal(["Paris", "Lyon"], cities.GetCities("FR", 2).Select(x => x.Name));
        Assert.Equal(3, cities.GetCities("FR").Count);
        Assert.Empty(cities.GetCities("DE"));
    }

    [Fact]
    public void RegionScopesReadBackAsWrittenTheGlobalOneIncluded()
    {
        IRegionScope[] scopes = [RegionCodeInfo.Global, RegionCodeInfo.GetOrDefault("155")!, CountryCodeInfo.Map["DE"]];
        var read = System.Text.Json.JsonSerializer.Deserialize<IRegionScope[]>(System.Text.Json.JsonSerializer.Serialize(scopes))!;
        Assert.Equal(scopes, read);
    }
}
