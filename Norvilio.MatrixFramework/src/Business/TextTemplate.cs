using System.Globalization;
using System.Text.Json.Serialization;

namespace Norvilio.MatrixFramework.Business;

/// <summary>
/// What a text template of a business is for.
/// </summary>
public enum TextTemplateType
{
    Message,
    Comment,
    Post,
    Law,
}

/// <summary>
/// A text of a business in one or more languages; one version is the default. When used, one
/// template of the type is picked at random.
/// </summary>
public class TextTemplate
{
    public long Id { get; set; }

    public TextTemplateType Type { get; set; }

    public List<TextTemplateTranslation> Translations { get; set; } = [];

    [JsonIgnore] public BusinessScope Business { get; internal set; } = null!;

    /// <summary>
    /// The start of the default text, to name the template.
    /// </summary>
    [JsonIgnore] public string Name => GetDefaultText() is { Length: > 20 } text ? text[..20] + "…" : GetDefaultText();

    public TextTemplateTranslation? GetDefault() => Translations.FirstOrDefault(x => x.IsDefault) ?? Translations.FirstOrDefault();

    public string GetDefaultText() => GetDefault()?.Text ?? string.Empty;

    public Task DeleteAsync() => Business.UpdateAsync(x => x.TextTemplates.Remove(this));

    /// <summary>
    /// Adds a version in another language; the template's first version becomes its default.
    /// </summary>
    public Task AddTranslationAsync(CultureInfo language, string text) => Business.UpdateAsync(_ =>
        Translations.Add(new TextTemplateTranslation { Language = language, Text = text, IsDefault = Translations.Count == 0, Template = this }));

    /// <summary>
    /// Removes a version; when it was the default, the first one left becomes the default.
    /// </summary>
    public Task DeleteTranslationAsync(TextTemplateTranslation translation) => Business.UpdateAsync(_ =>
    {
        Translations.Remove(translation);
        if (translation.IsDefault && Translations.Count > 0)
            Translations[0].IsDefault = true;
    });
}

public class TextTemplateTranslation
{
    public CultureInfo Language { get; set; } = CultureInfo.InvariantCulture;

    public string Text { get; set; } = string.Empty;

    public bool IsDefault { get; set; }

    [JsonIgnore] public TextTemplate Template { get; internal set; } = null!;

    public Task SetDefaultAsync() => Template.Business.UpdateAsync(_ =>
    {
        foreach (var item in Template.Translations)
            item.IsDefault = item == this;
    });
}
