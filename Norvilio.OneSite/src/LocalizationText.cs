using System.ComponentModel;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

/// <summary>
/// A text per language, written to JSON as a language-to-text map. A null language (none chosen) is the
/// default text, which a language without its own text also shows. Edits through the indexer are
/// reported (Changed), so the document that holds the text sees them.
/// </summary>
public class LocalizationText : Dictionary<string, string?>, INotifyChanged, IChangeTracking
{
	const string DefaultLanguage = "";

	public LocalizationText()
	{
	}

	private LocalizationText(IDictionary<string, string?> texts) : base(texts)
	{
	}

	public event Action? Changed;

	public bool IsChanged { get; private set; }

	public void AcceptChanges() => IsChanged = false;

	/// <summary>Setting null removes the language's text.</summary>
	public new string? this[string? language]
	{
		get => TryGetValue(language ?? DefaultLanguage, out var text) || TryGetValue(DefaultLanguage, out text) ? text : null;
		set
		{
			language ??= DefaultLanguage;
			if (value is null ? Remove(language) : !TryGetValue(language, out var text) || text != value)
			{
				if (value is not null)
					base[language] = value;
				IsChanged = true;
				Changed?.Invoke();
			}
		}
	}

	public string? Get(string? language) => this[language];

	public LocalizationText Clone() => new(this);

	public override string? ToString() => this[null];

	public static implicit operator LocalizationText(string text) => new(new Dictionary<string, string?> { [DefaultLanguage] = text });

	public static explicit operator string?(LocalizationText? text) => text?[null];
}
