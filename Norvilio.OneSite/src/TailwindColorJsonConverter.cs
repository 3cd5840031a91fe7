/*
 * Stores a TailwindColor as a JSON string. Write emits VariableName, and Read hands the string to
 * TailwindColor.Parse, which strips the prefix again. A JSON null stays null.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Norvilio.OneSite;

internal class TailwindColorJsonConverter : JsonConverter<TailwindColor>
{
    public override TailwindColor? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null)
            return null;
        if (reader.TokenType != JsonTokenType.String)
            throw new JsonException($"Unexpected token parsing TailwindColor. Expected String, got {reader.TokenType}.");
        // An unrecognized name also yields null.
        return TailwindColor.Parse(reader.GetString());
    }

    public override void Write(Utf8JsonWriter writer, TailwindColor value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.VariableName);
    }
}
