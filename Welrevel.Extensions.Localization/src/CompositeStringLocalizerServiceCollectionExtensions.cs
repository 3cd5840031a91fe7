using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;

namespace Welrevel.Extensions.Localization;

public static class CompositeStringLocalizerServiceCollectionExtensions
{
    /// <summary>
    /// Es necesario ejecutar este comando en Program.cs para poder usar antes de ejecutar todos los servicios.
    /// </summary>
    public static void UseStaticStringLocalizer(this IServiceProvider services) 
    {
        StaticStringLocalizer.Initilizate(services.GetRequiredService<IStringLocalizer>());

    }

    /// <summary>
    /// Registra un <see cref="IStringLocalizer"/> compuesto que combina múltiples fuentes de recursos de localización.
    /// </summary>
    /// <remarks>
    /// Este método debe ejecutarse durante la configuración de servicios, antes de que el contenedor 
    /// de inyección de dependencias se construya.
    /// </remarks>
    /// <param name="services">La colección de servicios a la que se añadirá el localizador.</param>
    /// <returns>Una referencia a la colección de servicios de configuración actualizada.</returns>
    public static IServiceCollection AddCompositeLocalization(this IServiceCollection services)
    {
        services.AddLocalization();
        services.TryAddSingleton<IStringLocalizer, CompositeStringLocalizer>();
        return services;

    }

    /// <summary>
    /// Registra una nueva fuente de recursos de localización (basada en nombre y basename) en el contenedor de servicios, 
    /// asegurando que no se dupliquen entradas con el mismo basename.
    /// </summary>
    /// <param name="services">La colección de servicios donde se configurará el recurso.</param>
    /// <param name="name">El nombre del recurso de localización.</param>
    /// <param name="baseName">El nombre fijo del recurso de localización.</param>
    /// <param name="location">El ensamblado donde se localizan los recursos.</param>
    /// <returns>La colección de servicios actualizada.</returns>
    public static IServiceCollection AddLocalizationResource(this IServiceCollection services, string name,string baseName, string location)
    {
        if (!services.Any(x =>
        {
            return x.ImplementationInstance is StringLocalizationResource lr && lr.Name == name;
        }))
        {
            services.AddSingleton<StringLocalizationResource>(new StringLocalizationResource()
            {
                Name=name,
                BaseName = baseName,
                Location=location
            });
        }
        return services;
    }

    /// <summary>
    /// Registra una fuente de recursos de localización en el contenedor de servicios, 
    /// asegurando que no se dupliquen entradas con el mismo basename.
    /// </summary>
    /// <param name="services">La colección de servicios donde se configurará el recurso.</param>
    /// <param name="name">El basename (o contexto) bajo el cual se agruparán las cadenas de texto localizadas.</param>
    /// <param name="location">El ensamblado donde se localizan los recursos.</param>
    /// <returns>La colección de servicios actualizada.</returns>
    /// <remarks>
    /// Este método solo registra el recurso si no existe previamente 
    /// otro objeto <c>StringLocalizationResource</c> con el mismo valor de <paramref name="name"/>.
    /// </remarks>
    /// <example>
    /// <code lang="csharp">
    /// public void ConfigureServices(IServiceCollection services)
    /// {
    ///     services.AddLocalizationResource("Proyecto.Modulo1", "./Resources");
    /// }
    /// </code>
    /// </example>
    public static IServiceCollection AddLocalizationResource(this IServiceCollection services,string name, string location)
    {
        if (!services.Any(x =>
        {
            return x.ImplementationInstance is StringLocalizationResource lr && lr.Name == name;
        }))
        {
            services.AddSingleton<StringLocalizationResource>(new StringLocalizationResource()
            {
                Name=name,
                BaseName = name,
                Location=location
            });
        }
        return services;
    }
    /// <summary>
    /// Registra un tipo de recurso de cadena de localización en el contenedor de servicios, asegurándose de que no se dupliquen 
    /// recursos para el mismo tipo.
    /// </summary>
    /// <param name="services">La colección de servicios a la que se añadirá el recurso de localización.</param>
    /// <param name="name">El basename (o contexto) bajo el cual se agruparán las cadenas de texto localizadas.</param>
    /// <param name="resourceType">El tipo utilizado por el localizador para aislar y recuperar los recursos correspondientes.</param>
    /// <returns>La colección de servicios actualizada.</returns>
    public static IServiceCollection AddLocalizationResource(this IServiceCollection services, string name, Type resourceType)
    {
        if (!services.Any(x =>
        {
            return x.ImplementationInstance is StringLocalizationResource lr && lr.Name == name;
        }))
        {
            return services.AddSingleton<StringLocalizationResource>(new StringLocalizationResource()
            {
                Name=name,
                ResourceType=resourceType
            });
        }

        return services;
    }
}
