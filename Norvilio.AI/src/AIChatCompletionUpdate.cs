/*
 * Defines JSON payloads with one-letter property names: a base type carrying optional text that is
 * omitted when null, and a subtype that adds a keyword and a language.
 */
using System.Text.Json.Serialization;

namespace Norvilio.AI;

public class AIChatCompletionUpdate(string content)
{
    [JsonPropertyName("c")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Content { get; set; } = content;

    public AIChatCompletionUpdate() : this(null)
    {
        
    }

}

public class KeywordUpdate : AIChatCompletionUpdate
{
    [JsonPropertyName("k")]
    public required string Keyword { get; set; }

    [JsonPropertyName("l")]
    public string Language { get; set; }
}
