namespace Norvilio.SocialSdk.Unofficial;

public class UnofficialUserIdentifier : UnofficialIdentifier
{
    public string? ThreadId { get; set; }
    public string? SecureId { get; set; }
    
    /// <summary>
    /// A set ProfileUrl always wins. Otherwise the link is built from Username, except on Facebook,
    /// where a positive Id is used first. Returns null when the needed field is missing or the
    /// platform is not listed.
    /// </summary>
    public string? GetProfileUrl(SocialPlatformId platformId)
    {
        if (ProfileUrl is not null)
        {
            return ProfileUrl;
        }

        switch (platformId)
        {
            case SocialPlatformId.TikTok:
                return Username is null ? null : $"https://www.tiktok.com/@{Username}";
            case SocialPlatformId.Facebook:
                return
                    Id > 0 ? $"https://www.facebook.com/profile.php?id={Id}" :
                    Username is null ? null : $"https://www.facebook.com/{Username}";
            case SocialPlatformId.Instagram:
                return Username is null ? null : $"https://www.instagram.com/{Username}";
            case SocialPlatformId.X:
                return Username is null ? null : $"https://x.com/{Username}";
            case SocialPlatformId.Threads:
                return Username is null ? null : $"https://www.threads.com/@{Username}";
            default:
                return null;
        }
    }


    public static List<UnofficialUserIdentifier> Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return [];
        }

        // Splits on ASCII comma, full-width comma and line breaks. Duplicates are removed on the
        // raw entries, so "@bob" and "bob" both survive.
        return text.Split([',', '，', '\n', '\r'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(x => x.Trim())
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .Select(x =>
            {
                if (x.StartsWith('@'))
                {
                    if (x.Length == 1)
                    {
                        return null;
                    }

                    return new UnofficialUserIdentifier
                    {
                        Username = x[1..]
                    };
                }

                if (x.StartsWith('#'))
                {
                    if (x.Length == 1)
                    {
                        return null;
                    }

                    // After '#', any value that parses as a long is kept, so "#0" yields Id 0 even
                    // though bare "0" is dropped.
                    if (long.TryParse(x[1..], out var userId))
                    {
                        return new UnofficialUserIdentifier
                        {
                            Id = userId
                        };
                    }

                    return null;
                }
                else if (long.TryParse(x, out var userId))
                {
                    if (userId == 0)
                    {
                        return null;
                    }

                    return new UnofficialUserIdentifier
                    {
                        Id = userId
                    };
                }

                // 没有前缀默认为用户名
                return new UnofficialUserIdentifier
                {
                    Username = x
                };
            })
            .Where(x => x is not null)
            .ToList();
    }

    /// <summary>
    /// Every entry becomes a username, digits included. Only a lone "@" is dropped.
    /// </summary>
    public static List<UnofficialUserIdentifier> ParseUsernames(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return [];
        }

        return text.Split([',', '，', '\n', '\r'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(x => x.Trim())
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .Select(x =>
            {
                if (x.StartsWith('@'))
                {
                    if (x.Length == 1)
                    {
                        return null;
                    }

                    return new UnofficialUserIdentifier
                    {
                        Username = x[1..]
                    };
                }

                return new UnofficialUserIdentifier
                {
                    Username = x
                };
            })
            .Where(x => x is not null)
            .ToList();
    }

    public static List<UnofficialUserIdentifier> ParseUserIds(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return [];
        }

        return text.Split([',', '，', '\n', '\r'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(x => x.Trim())
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .Select(x =>
            {
                if (x.StartsWith('#'))
                {
                    if (x.Length == 1)
                    {
                        return null;
                    }

                    if (long.TryParse(x[1..], out var prefixedId))
                    {
                        return new UnofficialUserIdentifier
                        {
                            Id = prefixedId
                        };
                    }

                    return null;

                }

                if (long.TryParse(x, out var userId))
                {
                    if (userId == 0)
                    {
                        return null;
                    }

                    return new UnofficialUserIdentifier
                    {
                        Id = userId
                    };
                }

                return null;
            })
            .Where(x => x is not null)
            .ToList();
    }
}
