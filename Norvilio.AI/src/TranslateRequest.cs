/*
 * Carries the text to translate and a language value, serialized as "t" and "l".
 */
using System.Text.Json.Serialization;

namespace Norvilio.AI;

public class TranslateRequest
{
	[JsonPropertyName("t")]
	public string Text { get; set; }
	[JsonPropertyName("l")]
	public string Lang { get; set; }
}
