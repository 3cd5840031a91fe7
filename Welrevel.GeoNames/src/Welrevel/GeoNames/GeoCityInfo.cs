/*
 * City record mapped by GeoNameDbContext and returned by IGeoCityProvider, which filters on
 * CountryCode and sorts by Population descending; required members must be set whenever one is
 * built in code.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Welrevel.GeoNames
{
    public class GeoCityInfo
    {
        public int Id { get; set; }
        public required string Name { get; set; }
        public required string Asciiname { get; set; }
        public string? AlternateNames { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public required string FeatureClass { get; set; }
        public required string FeatureCode { get; set; }
        public required string CountryCode { get; set; }
        public long Population { get; set; }
        public required string Timezone { get; set; }
    }
}
