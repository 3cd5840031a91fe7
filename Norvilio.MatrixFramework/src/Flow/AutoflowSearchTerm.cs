using System.ComponentModel.DataAnnotations.Schema;

namespace Norvilio.MatrixFramework.Flow;

public enum SearchTermType
{
    Keyword,
    Hashtag,
}

/// <summary>
/// A keyword or hashtag a flow searches for, in one language. Disabled terms are kept so that
/// they are not added again.
/// </summary>
public class AutoflowSearchTerm
{
    public long Id { get; set; }

    public long FlowId { get; set; }

    public string Term { get; set; } = string.Empty;

    public SearchTermType Type { get; set; }

    /// <summary>The CultureInfo name; null or empty when not set.</summary>
    public string? Language { get; set; }

    public bool IsDisabled { get; set; }

    /// <summary>Unix milliseconds.</summary>
    public long CreatedAt { get; set; }

    [NotMapped] public Autoflow Flow { get; set; } = null!;

    public string ToDisplayText() => Type == SearchTermType.Hashtag ? "#" + Term : Term;

    public Task DisableAsync() => Flow.DisableTermsAsync([this]);

    public Task DeleteAsync() => Flow.DeleteTermsAsync([this]);
}

/// <summary>
/// Orders language names: terms without a language first, then by name.
/// </summary>
public static class LanguageComparer
{
    public static readonly IComparer<string?> Default = StringComparer.OrdinalIgnoreCase;
}
