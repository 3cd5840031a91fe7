using System.Text.Json.Serialization;

namespace Norvilio.OneSite;

public class Button
{
	[JsonPropertyName("text")]
	public string Text { get; set; } = string.Empty;

	[JsonPropertyName("link"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Link { get; set; }

	[JsonPropertyName("blank"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public bool OpenInNewTab { get; set; }

	[JsonPropertyName("primary"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public bool PrimaryColor { get; set; }

	[JsonPropertyName("style"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public ButtonStyle Style { get; set; }
}
