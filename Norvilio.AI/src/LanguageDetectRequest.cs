/*
 * Carries text for language detection, serialized as "t" and omitted when null.
 */
using System.Text.Json.Serialization;

namespace Norvilio.AI;

public class LanguageDetectRequest
{
	[JsonPropertyName("t")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Text { get; set; }
}
