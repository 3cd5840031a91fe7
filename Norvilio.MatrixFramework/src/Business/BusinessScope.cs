using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using Welrevel.GeoNames;

namespace Norvilio.MatrixFramework.Business;

/// <summary>
/// A business of the user (kept in the matrix database); flows and posting work for one. Its
/// regions, languages, text templates and media folders are kept with it as JSON; every change
/// goes through the manager, which saves the row.
/// </summary>
public class BusinessScope
{
    public long Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public BusinessType BusinessType { get; set; }

    public HashSet<IRegionScope> Regions { get; set; } = new(IRegionScope.EqualityComparer);

    public HashSet<CultureInfo> Languages { get; set; } = [];

    public List<TextTemplate> TextTemplates { get; set; } = [];

    public List<BusinessMediaFolder> MediaFolders { get; set; } = [];

    public bool IsMessageTextAutoTranslated { get; set; }

    public bool IsMessageTextPersonaCustomizationEnabled { get; set; }

    public bool IsCommentTextAutoTranslated { get; set; }

    [NotMapped] internal BusinessScopeManager Manager { get; set; } = null!;

    public Task SetAutoTranslateMessageAsync(bool value) => UpdateAsync(x => x.IsMessageTextAutoTranslated = value);

    public Task SetMessageTextPersonaCustomizationAsync(bool value) => UpdateAsync(x => x.IsMessageTextPersonaCustomizationEnabled = value);

    public Task SetAutoTranslateCommentAsync(bool value) => UpdateAsync(x => x.IsCommentTextAutoTranslated = value);

    public Task UpdateAsync(string name, string description) => UpdateAsync(x =>
    {
        x.Name = name;
        x.Description = description;
    });

    /// <summary>
    /// Sets the regions and, from their countries' official languages, the working languages
    /// (English where none of a country's languages is a common one).
    /// </summary>
    public Task SetRegionsAsync(IEnumerable<IRegionScope> regions) => UpdateAsync(x =>
    {
        x.Regions = new HashSet<IRegionScope>(regions, IRegionScope.EqualityComparer);
        x.Languages = LocaleLanguage.FilterToCommonLanguages(
            x.Regions.SelectMany(r => r.GetCountries()).SelectMany(c => c.Languages), true);
    });

    public Task SetLanguagesAsync(IEnumerable<CultureInfo> languages) => UpdateAsync(x => x.Languages = [.. languages]);

    public Task RemoveRegion(IRegionScope region) => UpdateAsync(x => x.Regions.Remove(region));

    public Task RemoveLanguage(CultureInfo language) => UpdateAsync(x => x.Languages.Remove(language));

    public Task ClearAllLanguage() => UpdateAsync(x => x.Languages.Clear());

    /// <summary>
    /// Adds a template of the type whose default (and only) version is the text in the language.
    /// </summary>
    public Task AddTextTemplateAsync(TextTemplateType type, string text, CultureInfo language)
        => AddTextTemplatesAsync(type, [text], language);

    /// <summary>
    /// Adds one template per non-blank text (e.g. one per imported line).
    /// </summary>
    public Task AddTextTemplatesAsync(TextTemplateType type, IEnumerable<string> texts, CultureInfo language) => UpdateAsync(x =>
    {
        foreach (var text in texts.Select(t => t.Trim()).Where(t => t.Length > 0))
        {
            var template = new TextTemplate { Id = NextId(x.TextTemplates.Select(t => t.Id)), Type = type, Business = x };
            template.Translations.Add(new TextTemplateTranslation { Language = language, Text = text, IsDefault = true, Template = template });
            x.TextTemplates.Add(template);
        }
    });

    public Task ClearTextTemplateAsync(TextTemplateType type) => UpdateAsync(x => x.TextTemplates.RemoveAll(t => t.Type == type));

    public Task AddMediaFolderAsync(string path) => UpdateAsync(x =>
    {
        if (!x.MediaFolders.Any(f => string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase)))
            x.MediaFolders.Add(new BusinessMediaFolder { Id = NextId(x.MediaFolders.Select(f => f.Id)), Path = path });
    });

    public Task RemoveMediaFolderAsync(long id) => UpdateAsync(x => x.MediaFolders.RemoveAll(f => f.Id == id));

    /// <summary>
    /// The media counted in all the folders now.
    /// </summary>
    public MediaCount ScanAllMediaFolder()
    {
        var count = new MediaCount();
        foreach (var folder in MediaFolders)
        {
            var item = folder.Scan();
            count.ImageCount += item.ImageCount;
            count.VideoCount += item.VideoCount;
        }
        return count;
    }

    public Task DeleteAsync() => Manager.DeleteAsync(this);

    internal Task UpdateAsync(Action<BusinessScope> update)
    {
        update(this);
        return Manager.SaveAsync(this);
    }

    private static long NextId(IEnumerable<long> ids) => ids.DefaultIfEmpty().Max() + 1;
}
