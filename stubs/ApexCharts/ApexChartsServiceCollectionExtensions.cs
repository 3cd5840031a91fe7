// Stands in for AddApexCharts of the Blazor-ApexCharts package (not served). The SVG charts here need no services.
using Microsoft.Extensions.DependencyInjection;

namespace ApexCharts;

public static class ApexChartsServiceCollectionExtensions
{
    public static IServiceCollection AddApexCharts(this IServiceCollection services) => services;
}
