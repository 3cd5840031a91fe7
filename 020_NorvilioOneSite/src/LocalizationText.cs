namespace Norvilio.OneSite;

/// <summary>A text per language, written to JSON as a language-to-text map.</summary>
public class LocalizationText : Dictionary<string, string?>
{
	public LocalizationText()
	{
	}

	private LocalizationText(IDictionary<string, string?> texts) : base(texts)
	{
	}

	public LocalizationText Clone() => new(this);
}
