using System;

namespace Welrevel.Extensions.Localization;

class StringLocalizationResource
{
    /// <summary>
    /// El basename (o contexto) bajo el cual se agruparán las cadenas de texto localizadas.
    /// </summary>
    public required string Name { get; init; }
    public Type? ResourceType { get; init; }
    public string? BaseName { get; init; }
    public string? Location { get; init; }
}
