/*
 * Stores an entity property as JSON text through an EF Core value conversion: writes serialize the
 * value and reads deserialize it. Both overloads reach the same HasConversion call; the shorter
 * one passes the shared default options.
 */
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Unicode;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Welrevel.Extensions.EntityFrameworkCore;

public static class EFCorePropertyBuilderExtensions
{

    public static JsonSerializerOptions DefaultSerializerOptions { get; } = new JsonSerializerOptions
    {
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(UnicodeRanges.All)
    };


    public static PropertyBuilder<TProperty> HasJsonConversion<TProperty>(
        this PropertyBuilder<TProperty> propertyBuilder,
        bool ignoreError = false
    )
    {
        return propertyBuilder.HasJsonConversion(DefaultSerializerOptions, ignoreError);
    }

    public static PropertyBuilder<TProperty> HasJsonConversion<TProperty>(
        this PropertyBuilder<TProperty> propertyBuilder,
        JsonSerializerOptions options,
        bool ignoreError = false
    )
    {
        return propertyBuilder.HasConversion(
            v => Serialize(v, options),
            v => Deserialize<TProperty>(v, options, ignoreError),
            new ValueComparer<TProperty>(
                (left, right) => false,
                v => v == null ? 0 : v.GetHashCode()
            )
        );
    }

    private static string? Serialize<TProperty>(TProperty value, JsonSerializerOptions options)
    {
        // A null value becomes a database NULL, not the JSON text null.
        return value == null ? null : JsonSerializer.Serialize(value, options);
    }

    private static TProperty? Deserialize<TProperty>(
        string? value,
        JsonSerializerOptions options,
        bool ignoreError
    )
    {
        // Null, empty or whitespace-only column text yields default(TProperty) without any
        // parsing.
        if (string.IsNullOrWhiteSpace(value))
            return default;

        try
        {
            return JsonSerializer.Deserialize<TProperty>(value, options);
        }
        catch
        {
            // With ignoreError set, malformed or mismatched JSON also yields default instead of
            // rethrowing.
            if (!ignoreError)
            {
                throw;
            }
            return default;
        }
    }

}
