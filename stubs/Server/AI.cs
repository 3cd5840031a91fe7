// Stand-in for the maker's AI service under /api/v1/ai/ (Norvilio.AI.Client AIClient). No model runs here:
// each answer is computed from the request's text. Words (and pairs of CJK characters) that the business
// description and a blogger's or group's texts share give the match scores; the description's phrases are its
// search terms and tags; the language comes from the script (and a few common words for Latin text); the region
// from a flag emoji or a country's name; a "translation" is the text marked with the target language.
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Serialization;

namespace StandIn.Server;

public record AIValue<T>([property: JsonPropertyName("v")] T Value);

public record AIUpdate([property: JsonPropertyName("c")] string? Content,
    [property: JsonPropertyName("k")] string? Keyword = null, [property: JsonPropertyName("l")] string? Language = null);

public record AIDescriptionRequest([property: JsonPropertyName("t")] string? Text,
    [property: JsonPropertyName("l")] string[]? Languages, [property: JsonPropertyName("m")] int Mode);

public record AITranslateRequest([property: JsonPropertyName("t")] string? Text, [property: JsonPropertyName("l")] string? Lang);

public record AIProfileRequest([property: JsonPropertyName("t")] string? Topic, [property: JsonPropertyName("n")] string? Nickname,
    [property: JsonPropertyName("b")] string? Bio, [property: JsonPropertyName("r")] string[]? RecentUpdates,
    [property: JsonPropertyName("m")] int Mode)
{
    public string Text => string.Join("\n", [Nickname, Bio, .. RecentUpdates ?? []]);
}

public static class AIEndpoints
{
    /// <summary>Time between two streamed updates, as a model writes them.</summary>
    public static TimeSpan StreamDelay { get; set; } = TimeSpan.FromMilliseconds(150);

    static readonly string[] BusinessWords = ["工厂", "厂家", "批发", "采购", "供应链", "经销", "代理", "加盟", "品牌方", "源头", "定制", "企业",
        "factory", "manufacturer", "wholesale", "supplier", "distributor", "dealer", "oem", "bulk", "b2b", "company", "ltd", "inc", "trading"];
    static readonly string[] ConsumerWords = ["种草", "评测", "测评", "优惠", "团购", "拼单", "好物", "晒单", "宝妈", "学生党", "分享",
        "review", "coupon", "deal", "recommendation", "haul", "unboxing", "giveaway", "mom", "student"];
    static readonly HashSet<string> StopWords = ["the", "and", "for", "with", "our", "we", "you", "are", "is", "of", "to", "in", "on", "a", "an",
        "or", "at", "by", "from", "that", "this", "your", "all", "more", "as", "be", "it", "its"];
    static readonly (string Lang, string[] Words)[] LatinWords =
    [
        ("es", ["el", "los", "las", "que", "y", "una", "por", "con", "para", "del"]),
        ("fr", ["le", "les", "et", "des", "est", "une", "pour", "avec", "dans", "du"]),
        ("de", ["der", "die", "und", "das", "ist", "mit", "für", "ein", "eine", "nicht"]),
        ("pt", ["os", "não", "uma", "com", "para", "mais", "muito", "você", "são", "do"]),
        ("en", ["the", "and", "is", "are", "with", "for", "of", "to", "you", "our"]),
    ];

    public static void MapAI(this RouteGroupBuilder api)
    {
        var ai = api.MapGroup("/ai").RequireAuthorization();
        ai.MapPost("/business/optimize", (AIDescriptionRequest request) => new AIValue<string>(Optimize(request.Text ?? "")));
        ai.MapPost("/business/searchterms", (AIDescriptionRequest request, CancellationToken cancellationToken) =>
            SearchTermsAsync(request, cancellationToken));
        ai.MapPost("/business/tags", (AIDescriptionRequest request) =>
            new AIValue<HashSet<string>>([.. Phrases(request.Text ?? "").Where(x => x.Length <= 20).Take(10)]));
        ai.MapPost("/translate", (AITranslateRequest request) => new AIValue<string>(Translate(request)));
        ai.MapPost("/translate/stream", (AITranslateRequest request, CancellationToken cancellationToken) =>
            StreamAsync(Translate(request).Chunk(8).Select(x => new AIUpdate(new string(x))), cancellationToken));
        ai.MapPost("/language", (AITranslateRequest request) => new AIValue<string>(DetectLanguage(request.Text ?? "")));
        ai.MapPost("/blogger/match", (AIProfileRequest request) => new AIValue<int>(BloggerMatch(request)));
        ai.MapPost("/group/match", (AIProfileRequest request) =>
        {
            var (business, consumer) = GroupMatch(request);
            return new AIValue<GroupScores>(new(business, consumer));
        });
        ai.MapPost("/blogger/region", (AIProfileRequest request) => new AIValue<string>(Region(request.Text)));
    }

    public record GroupScores([property: JsonPropertyName("b")] int Business, [property: JsonPropertyName("c")] int Consumer);

    static async IAsyncEnumerable<AIUpdate> StreamAsync(IEnumerable<AIUpdate> updates, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        foreach (var update in updates)
        {
            await Task.Delay(StreamDelay, cancellationToken);
            yield return update;
        }
    }

    /// <summary>
    /// The description's phrases, each once, with its language: the asked one of the same language
    /// (e.g. "en-US" for English), else the detected one.
    /// </summary>
    static IAsyncEnumerable<AIUpdate> SearchTermsAsync(AIDescriptionRequest request, CancellationToken cancellationToken) =>
        StreamAsync(Phrases(request.Text ?? "").Select(x =>
        {
            var language = DetectLanguage(x);
            return new AIUpdate(null, x, request.Languages?.FirstOrDefault(l => l.Split('-')[0] == language) ?? language);
        }), cancellationToken);

    /// <summary>The parts of a text between punctuation marks and "and"/"和", trimmed, each once.</summary>
    public static List<string> Phrases(string text) =>
        [.. text.Split(['\n', '\r', ',', '，', '、', ';', '；', '。', '.', '!', '！', '?', '？', ':', '：', '/', '|', '(', ')', '（', '）'])
            .SelectMany(x => x.Split([" and ", " or ", "和", "与", "及"], StringSplitOptions.None))
            .Select(x => x.Trim())
            .Where(x => x.Length > 1 && x.Length <= 60)
            .DistinctBy(x => x.ToLowerInvariant())];

    /// <summary>The description's phrases, each once, as one sentence.</summary>
    static string Optimize(string text)
    {
        var phrases = Phrases(text);
        if (phrases.Count == 0)
            return text.Trim();
        var cjk = phrases.Any(x => x.Any(IsCjk));
        return string.Join(cjk ? "，" : ", ", phrases) + (cjk ? "。" : ".");
    }

    static string Translate(AITranslateRequest request)
    {
        var text = request.Text ?? "";
        var lang = request.Lang ?? "en";
        return DetectLanguage(text) == lang.Split('-')[0] ? text : $"[{lang}] {text}";
    }

    static bool IsCjk(char c) => c is >= '\u4E00' and <= '\u9FFF' or >= '\u3400' and <= '\u4DBF';

    public static string DetectLanguage(string text)
    {
        int Count(Func<char, bool> predicate) => text.Count(predicate);
        var scripts = new (string Lang, int Count)[]
        {
            ("ja", Count(c => c is >= '\u3040' and <= '\u30FF')),
            ("ko", Count(c => c is >= '\uAC00' and <= '\uD7AF')),
            ("zh", Count(IsCjk)),
            ("ru", Count(c => c is >= '\u0400' and <= '\u04FF')),
            ("ar", Count(c => c is >= '\u0600' and <= '\u06FF')),
            ("th", Count(c => c is >= '\u0E00' and <= '\u0E7F')),
            ("hi", Count(c => c is >= '\u0900' and <= '\u097F')),
            ("el", Count(c => c is >= '\u0370' and <= '\u03FF')),
            ("he", Count(c => c is >= '\u0590' and <= '\u05FF')),
            ("latin", Count(c => c < '\u0250' && char.IsLetter(c))),
        };
        // Kana marks Japanese even among Chinese characters.
        var best = scripts[0].Count > 0 ? scripts[0] : scripts.MaxBy(x => x.Count);
        if (best.Count == 0)
            return "";
        if (best.Lang != "latin")
            return best.Lang;
        var words = Words(text).ToList();
        return LatinWords.Select(x => (x.Lang, Count: words.Count(x.Words.Contains)))
            .Where(x => x.Count > 0).OrderByDescending(x => x.Count).Select(x => x.Lang).FirstOrDefault() ?? "en";
    }

    static IEnumerable<string> Words(string text)
    {
        var word = new StringBuilder();
        foreach (var c in text.ToLowerInvariant().Append(' '))
        {
            if (char.IsLetterOrDigit(c) && !IsCjk(c))
                word.Append(c);
            else if (word.Length > 0)
            {
                yield return word.ToString();
                word.Clear();
            }
        }
    }

    /// <summary>Latin words (not stop words) and pairs of neighbouring CJK characters.</summary>
    static HashSet<string> Tokens(string text)
    {
        var tokens = Words(text).Where(x => x.Length > 1 && !StopWords.Contains(x)).ToHashSet();
        for (var i = 0; i + 1 < text.Length; i++)
        {
            if (IsCjk(text[i]) && IsCjk(text[i + 1]))
                tokens.Add(text.Substring(i, 2));
        }
        return tokens;
    }

    /// <summary>The share (0-100) of the description's tokens that the texts use.</summary>
    static int Relevance(string topic, string text)
    {
        var wanted = Tokens(topic);
        if (wanted.Count == 0)
            return 0;
        var found = Tokens(text);
        return (int)Math.Round(100.0 * wanted.Count(found.Contains) / wanted.Count);
    }

    static int Hits(string text, string[] words)
    {
        var lower = text.ToLowerInvariant();
        return words.Count(lower.Contains);
    }

    /// <summary>
    /// The blogger's relevance; in B2B mode (1) one without a sign of a business stays below 80.
    /// </summary>
    public static int BloggerMatch(AIProfileRequest request)
    {
        var score = Relevance(request.Topic ?? "", request.Text);
        return request.Mode == 1 && Hits(request.Text, BusinessWords) == 0 ? Math.Min(score, 79) : score;
    }

    /// <summary>
    /// The group's relevance, split between businesses and consumers by the words of each it uses; 0,0 when unrelated.
    /// </summary>
    public static (int Business, int Consumer) GroupMatch(AIProfileRequest request)
    {
        var score = Relevance(request.Topic ?? "", request.Text);
        if (score == 0)
            return (0, 0);
        var business = Hits(request.Text, BusinessWords) + 1.0;
        var consumer = Hits(request.Text, ConsumerWords) + 1.0;
        return ((int)Math.Round(score * business / (business + consumer)), (int)Math.Round(score * consumer / (business + consumer)));
    }

    static readonly Lazy<List<(string Code, string Name)>> Countries = new(() =>
        [.. CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(x => { try { return new RegionInfo(x.Name); } catch (ArgumentException) { return null; } })
            .OfType<RegionInfo>()
            .SelectMany(x => new[] { (x.TwoLetterISORegionName, x.EnglishName), (x.TwoLetterISORegionName, x.NativeName) })
            .Where(x => x.Item2.Length > 1)
            .Distinct()
            .OrderByDescending(x => x.Item2.Length)]);

    /// <summary>The country (ISO 3166 code) of the first flag emoji, else of the longest country name in the text; "" when none.</summary>
    public static string Region(string text)
    {
        for (var i = 0; i + 3 < text.Length; i += char.IsSurrogatePair(text, i) ? 2 : 1)
        {
            if (!char.IsSurrogatePair(text, i) || !char.IsSurrogatePair(text, i + 2))
                continue;
            int first = char.ConvertToUtf32(text, i) - 0x1F1E6, second = char.ConvertToUtf32(text, i + 2) - 0x1F1E6;
            if (first is >= 0 and < 26 && second is >= 0 and < 26)
                return $"{(char)('A' + first)}{(char)('A' + second)}";
        }
        var lower = text.ToLowerInvariant();
        var words = Words(text).ToHashSet();
        foreach (var (code, name) in Countries.Value)
        {
            var n = name.ToLowerInvariant();
            if (n.Any(IsCjk) ? lower.Contains(n) : (n.Contains(' ') ? lower.Contains(n) : words.Contains(n)))
                return code;
        }
        return "";
    }
}
