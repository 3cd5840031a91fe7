// Stand-in for the social platforms' sites that the program's TikTok and X clients and its browsers reach
// (www.tiktok.com, x.com): a sign-in page, the home page with the signed-in user in the data the site's pages
// embed, and the web API calls of Norvilio.SocialSdk.Unofficial (TikTok: account info, user detail, search, user
// lists; X: UserByScreenName), plus the maker's TikTok region look-up (/api/v1/socialdata/tiktok/region).
// Users are those signed up on the sign-in page and those a search finds for its term (made up from the term).
// The program keeps the platforms' https addresses and reaches this server as its https proxy: a CONNECT to a
// platform's host is answered here over TLS with a certificate this server makes (kept in SocialCertificateFolder,
// default {temp}/standin-server); a CONNECT to any other host is tunnelled to it.
using System.Buffers;
using System.Collections.Concurrent;
using System.IO.Pipelines;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Connections;

namespace StandIn.Server;

public sealed class SocialUser
{
    public required string Platform { get; init; }
    public required long Id { get; init; }
    public required string Username { get; init; }
    public required string Name { get; init; }
    public string Bio { get; init; } = "";
    public string? Password { get; init; }
    public required string Region { get; init; }
    public required string Language { get; init; }
    public DateTimeOffset JoinedAt { get; init; } = DateTimeOffset.UtcNow;

    public string SecUid => "MS4wLjABAAAA" + Convert.ToBase64String(SHA256.HashData(BitConverter.GetBytes(Id)))
        .TrimEnd('=').Replace('+', '-').Replace('/', '_');

    public string AvatarUrl => $"https://{SocialSites.Hosts[Platform][0]}/avatar/{Uri.EscapeDataString(Username)}.svg";

    /// <summary>Counts that follow from the id: followers, following, likes, posts.</summary>
    public (int Followers, int Following, int Likes, int Posts) Stats
        => ((int)(Id % 50_000), (int)(Id / 7 % 2_000), (int)(Id % 50_000 * 3 + Id % 999), (int)(Id / 13 % 300));
}

public sealed class SocialSites
{
    public const string TikTok = "tiktok", X = "x";
    public static readonly Dictionary<string, string[]> Hosts = new()
    {
        [TikTok] = ["www.tiktok.com", "tiktok.com"],
        [X] = ["x.com", "www.x.com"],
    };
    static readonly (string Region, string Language)[] Locales =
        [("US", "en"), ("GB", "en"), ("DE", "de"), ("FR", "fr"), ("BR", "pt"), ("JP", "ja"), ("ID", "id"), ("MX", "es"), ("VN", "vi")];
    static readonly string[] First = ["Mia", "Leo", "Ava", "Noah", "Zoe", "Liam", "Ivy", "Omar", "Lena", "Kai", "Nora", "Yuki"];
    static readonly string[] Last = ["Stone", "Rivera", "Kim", "Novak", "Silva", "Tanaka", "Berg", "Moreau", "Haddad", "Quinn"];

    readonly ConcurrentDictionary<(string, string), SocialUser> _users = new();
    readonly ConcurrentDictionary<string, SocialUser> _sessions = new();

    public X509Certificate2 Certificate { get; }

    public SocialSites(IConfiguration configuration, ILogger<SocialSites> logger)
    {
        var folder = configuration["SocialCertificateFolder"] ?? Path.Combine(Path.GetTempPath(), "standin-server");
        Certificate = LoadOrCreateCertificate(folder);
        logger.LogInformation("Social sites ({Hosts}) answer through this server as https proxy; their certificate: {Pem}",
            string.Join(", ", Hosts.Values.SelectMany(x => x)), Path.Combine(folder, "social-sites.pem"));
    }

    public static long Hash(string text) => BitConverter.ToInt64(SHA256.HashData(Encoding.UTF8.GetBytes(text))) & long.MaxValue;

    public static string? PlatformOf(string host) => Hosts.FirstOrDefault(x => x.Value.Contains(host, StringComparer.OrdinalIgnoreCase)).Key;

    public SocialUser? Find(string platform, string? username)
        => username is not null && _users.TryGetValue((platform, username.ToLowerInvariant()), out var user) ? user : null;

    public IEnumerable<SocialUser> Users(string platform) => _users.Values.Where(x => x.Platform == platform);

    public SocialUser? Session(string? token) => token is not null && _sessions.TryGetValue(token, out var user) ? user : null;

    public SocialUser Add(SocialUser user) => _users.GetOrAdd((user.Platform, user.Username.ToLowerInvariant()), user);

    /// <summary>Signs the user in, signing up a new name (its locale from the browser's language); null for a wrong password.</summary>
    public (SocialUser User, string Token)? SignIn(string platform, string username, string? name, string password, string? acceptLanguage)
    {
        var locale = Regex.Match(acceptLanguage ?? "", "^([a-z]{2})-([A-Z]{2})") is { Success: true } m
            ? (m.Groups[2].Value, m.Groups[1].Value)
            : Locales[Hash(username) % Locales.Length];
        var user = Add(new SocialUser
        {
            Platform = platform, Username = username, Name = string.IsNullOrWhiteSpace(name) ? username : name.Trim(),
            Password = password, Id = UserId(platform, username), Region = locale.Item1, Language = locale.Item2,
        });
        if (user.Password != password)
            return null;
        var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
        _sessions[token] = user;
        return (user, token);
    }

    static long UserId(string platform, string username)
        => platform == TikTok ? 6_800_000_000_000_000_000 + Hash(platform + username) % 100_000_000_000_000_000 : 1_000_000_000 + Hash(platform + username) % 1_000_000_000_000_000;

    /// <summary>
    /// The users a search for the term finds: the known ones whose name, username or bio holds it, after making up
    /// the term's own creators (how many and who follow from the term).
    /// </summary>
    public List<SocialUser> Search(string platform, string term)
    {
        var slug = Regex.Replace(term.ToLowerInvariant(), "[^a-z0-9]+", "");
        for (var i = 0; i < 24 + Hash(term) % 24; i++)
        {
            var h = Hash($"{term}#{i}");
            var username = $"{(slug.Length > 0 ? slug : "user")}_{First[h % First.Length].ToLowerInvariant()}{h % 1000}";
            var locale = Locales[h % Locales.Length];
            Add(new SocialUser
            {
                Platform = platform, Username = username, Name = $"{First[h % First.Length]} {Last[h / 7 % Last.Length]}",
                Bio = $"{term} · {Last[h / 11 % Last.Length]} studio", Id = UserId(platform, username),
                Region = locale.Region, Language = locale.Language, JoinedAt = DateTimeOffset.UtcNow.AddDays(-(h % 2000)),
            });
        }

        return Users(platform)
            .Where(x => $"{x.Username}\n{x.Name}\n{x.Bio}".Contains(term, StringComparison.OrdinalIgnoreCase))
            .OrderBy(x => Hash(term + x.Username)).ToList();
    }

    static X509Certificate2 LoadOrCreateCertificate(string folder)
    {
        var pfx = Path.Combine(folder, "social-sites.pfx");
        if (!File.Exists(pfx))
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Social sites stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            foreach (var host in Hosts.Values.SelectMany(x => x))
                names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            Directory.CreateDirectory(folder);
            var temp = Path.Combine(folder, $"{Guid.NewGuid():N}.tmp");
            File.WriteAllBytes(temp, created.Export(X509ContentType.Pfx));
            try
            {
                File.Move(temp, pfx);
                File.WriteAllText(Path.ChangeExtension(pfx, ".pem"), created.ExportCertificatePem());
            }
            catch (IOException)
            {
                File.Delete(temp); // another server made it first
            }
        }

        return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    }

    /// <summary>
    /// Kestrel connection middleware: a CONNECT to a platform's host gets TLS with the certificate, and the
    /// requests inside go on to this server's endpoints; a CONNECT elsewhere is tunnelled; anything else passes.
    /// </summary>
    public static Func<ConnectionDelegate, ConnectionDelegate> Proxy(IServiceProvider services) => next => async connection =>
    {
        var input = connection.Transport.Input;
        var result = await input.ReadAsync();
        while (result.Buffer.Length < 8 && !result.IsCompleted)
        {
            input.AdvanceTo(result.Buffer.Start, result.Buffer.End);
            result = await input.ReadAsync();
        }

        if (Encoding.ASCII.GetString(result.Buffer.Slice(0, Math.Min(8, result.Buffer.Length)).ToArray()) != "CONNECT ")
        {
            input.AdvanceTo(result.Buffer.Start);
            await next(connection);
            return;
        }

        string head;
        while (true)
        {
            var text = Encoding.ASCII.GetString(result.Buffer.ToArray());
            if (text.IndexOf("\r\n\r\n", StringComparison.Ordinal) is var headEnd and >= 0)
            {
                head = text[..headEnd];
                input.AdvanceTo(result.Buffer.GetPosition(headEnd + 4));
                break;
            }

            if (result.IsCompleted)
                return;
            input.AdvanceTo(result.Buffer.Start, result.Buffer.End);
            result = await input.ReadAsync();
        }

        var target = head.Split(' ')[1];
        var host = target[..target.LastIndexOf(':')];
        var client = new DuplexStream(connection.Transport.Input.AsStream(), connection.Transport.Output.AsStream());
        if (PlatformOf(host) is null)
        {
            using var upstream = new TcpClient();
            try
            {
                await upstream.ConnectAsync(host, int.Parse(target[(target.LastIndexOf(':') + 1)..]));
            }
            catch (SocketException)
            {
                await connection.Transport.Output.WriteAsync("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\n\r\n"u8.ToArray());
                return;
            }

            await connection.Transport.Output.WriteAsync("HTTP/1.1 200 Connection Established\r\n\r\n"u8.ToArray());
            await using var stream = upstream.GetStream();
            await Task.WhenAny(client.CopyToAsync(stream), stream.CopyToAsync(client));
            return;
        }

        await connection.Transport.Output.WriteAsync("HTTP/1.1 200 Connection Established\r\n\r\n"u8.ToArray());

        var tls = new SslStream(client);
        try
        {
            await tls.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
            {
                ServerCertificate = services.GetRequiredService<SocialSites>().Certificate,
                ApplicationProtocols = [SslApplicationProtocol.Http11],
            });
        }
        catch (Exception e) when (e is IOException or System.Security.Authentication.AuthenticationException)
        {
            return; // the client did not trust the certificate
        }

        connection.Transport = new DuplexPipe(PipeReader.Create(tls), PipeWriter.Create(tls));
        await next(connection);
    };

    sealed class DuplexPipe(PipeReader input, PipeWriter output) : IDuplexPipe
    {
        public PipeReader Input => input;
        public PipeWriter Output => output;
    }

    sealed class DuplexStream(Stream input, Stream output) : Stream
    {
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => input.Read(buffer, offset, count);
        public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default) => input.ReadAsync(buffer, cancellationToken);
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => input.ReadAsync(buffer, offset, count, cancellationToken);
        public override void Write(byte[] buffer, int offset, int count) => output.Write(buffer, offset, count);
        public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default) => output.WriteAsync(buffer, cancellationToken);
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => output.WriteAsync(buffer, offset, count, cancellationToken);
        public override void Flush() => output.Flush();
        public override Task FlushAsync(CancellationToken cancellationToken) => output.FlushAsync(cancellationToken);
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}

public static class SocialEndpoints
{
    /// <summary>The sites' users and certificate, and their proxy in front of every endpoint of this server.</summary>
    public static void AddSocial(this WebApplicationBuilder builder)
    {
        builder.Services.AddSingleton<SocialSites>();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(listen => listen.Use(SocialSites.Proxy(kestrel.ApplicationServices))));
    }

    static string SessionCookie(string platform) => platform == SocialSites.TikTok ? "sessionid" : "auth_token";

    static SocialUser? SignedIn(HttpRequest request, SocialSites sites, string platform)
        => sites.Session(request.Cookies[SessionCookie(platform)]) is { } user && user.Platform == platform ? user : null;

    static string Language(HttpRequest request, SocialUser? user)
        => user?.Language ?? (request.Headers.AcceptLanguage.ToString() is { Length: >= 2 } accept ? accept[..2] : "en");

    static string Html(string language, string title, string body)
        => $"<!DOCTYPE html><html lang=\"{language}\"><head><meta charset=\"utf-8\"><title>{title}</title></head><body style=\"font-family:sans-serif\">{body}</body></html>";

    static string Profile(SocialUser? user)
        => user is null
            ? "<p><a href=\"/login\">Log in</a></p>"
            : $"<img src=\"{user.AvatarUrl}\" width=\"64\" height=\"64\"><h1>{System.Net.WebUtility.HtmlEncode(user.Name)}</h1><p>@{user.Username}</p><p><a href=\"/logout\">Log out</a></p>";

    static object TikTokUser(SocialUser user) => new
    {
        id = user.Id.ToString(), secUid = user.SecUid, uniqueId = user.Username, nickname = user.Name, avatarThumb = user.AvatarUrl,
        signature = user.Bio, privateAccount = false, verified = user.Stats.Followers > 45_000, ttSeller = false,
    };

    static object TikTokStats(SocialUser user) => new
    {
        followerCount = user.Stats.Followers, followingCount = user.Stats.Following, heartCount = user.Stats.Likes,
        videoCount = user.Stats.Posts, friendCount = user.Stats.Following / 4,
    };

    public static void MapSocial(this WebApplication app, RouteGroupBuilder api)
    {
        app.Services.GetRequiredService<SocialSites>(); // makes the certificate now
        var sites = app.MapGroup("").RequireHost([.. SocialSites.Hosts.Values.SelectMany(x => x)]);
        var tiktok = app.MapGroup("").RequireHost(SocialSites.Hosts[SocialSites.TikTok]);
        var x = app.MapGroup("").RequireHost(SocialSites.Hosts[SocialSites.X]);

        // The home page: the signed-in user in the data the site's pages embed (TikTok: the rehydration data's
        // app context; X: window.__INITIAL_STATE__'s users).
        sites.MapGet("/", (HttpRequest request, SocialSites s) =>
        {
            var platform = SocialSites.PlatformOf(request.Host.Host)!;
            var user = SignedIn(request, s, platform);
            var language = Language(request, user);
            if (platform == SocialSites.TikTok)
            {
                var data = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    ["__DEFAULT_SCOPE__"] = new Dictionary<string, object?>
                    {
                        ["webapp.app-context"] = new
                        {
                            language, region = user?.Region,
                            user = user is null ? null : new
                            {
                                uid = user.Id.ToString(), secUid = user.SecUid, uniqueId = user.Username, nickName = user.Name,
                                avatarUri = new[] { user.AvatarUrl }, signature = user.Bio, region = user.Region,
                            },
                        },
                    },
                });
                return Results.Content(Html(language, "TikTok", Profile(user) +
                    $"<script id=\"__UNIVERSAL_DATA_FOR_REHYDRATION__\" type=\"application/json\">{data}</script>"), "text/html");
            }

            var users = user is null ? new Dictionary<string, object>() : new Dictionary<string, object>
            {
                [user.Id.ToString()] = new
                {
                    id_str = user.Id.ToString(), name = user.Name, screen_name = user.Username, profile_image_url_https = user.AvatarUrl,
                    created_at = user.JoinedAt.ToString("ddd MMM dd HH:mm:ss '+0000' yyyy", System.Globalization.CultureInfo.InvariantCulture),
                },
            };
            var state = JsonSerializer.Serialize(new { entities = new { users = new { entities = users } } });
            return Results.Content(Html(language, "X", Profile(user) + $"<script type=\"text/javascript\" nonce=\"{Guid.NewGuid():N}\">" +
                $"window.__INITIAL_STATE__={state};window.__META_DATA__={{\"env\":\"prod\"}};</script>"), "text/html");
        });

        // Sign-in by hand: a new username signs up.
        sites.MapGet("/login", (HttpRequest request, string? error) => Results.Content(Html(Language(request, null), "Log in",
            $"<form method=\"post\" action=\"/login\"><h1>Log in to {(SocialSites.PlatformOf(request.Host.Host) == SocialSites.TikTok ? "TikTok" : "X")}</h1>" +
            "<p><input name=\"username\" placeholder=\"Username\" required></p><p><input name=\"name\" placeholder=\"Display name (new account)\"></p>" +
            "<p><input name=\"password\" type=\"password\" placeholder=\"Password\" required></p><p><button>Log in</button></p>" +
            (error is null ? "" : "<p style=\"color:red\">Wrong password</p>") + "</form>"), "text/html"));
        sites.MapPost("/login", async (HttpRequest request, HttpResponse response, SocialSites s) =>
        {
            var form = await request.ReadFormAsync();
            var platform = SocialSites.PlatformOf(request.Host.Host)!;
            if (s.SignIn(platform, form["username"].ToString().Trim().TrimStart('@'), form["name"], form["password"].ToString(),
                    request.Headers.AcceptLanguage) is not { } signedIn)
                return Results.Redirect("/login?error=password");
            var options = new CookieOptions { Secure = true, HttpOnly = true, Path = "/", MaxAge = TimeSpan.FromDays(60) };
            response.Cookies.Append(SessionCookie(platform), signedIn.Token, options);
            if (platform == SocialSites.X)
                response.Cookies.Append("ct0", Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)), new CookieOptions { Secure = true, Path = "/", MaxAge = options.MaxAge });
            return Results.Redirect("/");
        });
        sites.MapGet("/logout", (HttpRequest request, HttpResponse response) =>
        {
            response.Cookies.Delete(SessionCookie(SocialSites.PlatformOf(request.Host.Host)!), new CookieOptions { Secure = true, Path = "/" });
            return Results.Redirect("/");
        });
        sites.MapGet("/avatar/{name}.svg", (string name) => Results.Text(
            $"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 64 64'><rect width='64' height='64' fill='hsl({SocialSites.Hash(name) % 360},55%,55%)'/>" +
            $"<text x='32' y='42' font-size='28' text-anchor='middle' fill='white' font-family='sans-serif'>{System.Net.WebUtility.HtmlEncode(name[..1].ToUpperInvariant())}</text></svg>",
            "image/svg+xml"));

        // TikTok's web API.
        tiktok.MapGet("/passport/web/account/info/", (HttpRequest request, SocialSites s) => SignedIn(request, s, SocialSites.TikTok) is { } user
            ? Results.Json(new
            {
                message = "success",
                data = new { user_id = user.Id, user_id_str = user.Id.ToString(), username = user.Username, screen_name = user.Name, avatar_url = user.AvatarUrl, sec_user_id = user.SecUid },
            })
            : Results.Json(new { message = "error", data = new { error_code = 4, description = "session expired, please sign in again" } }));
        tiktok.MapGet("/api/user/detail/", (string? uniqueId, string? secUid, SocialSites s) =>
            (s.Find(SocialSites.TikTok, uniqueId) ?? s.Users(SocialSites.TikTok).FirstOrDefault(u => u.SecUid == secUid)) is { } user
                ? Results.Json(new { statusCode = 0, userInfo = new { user = TikTokUser(user), stats = TikTokStats(user) } })
                : Results.Json(new { statusCode = 10221, statusMsg = "user not exist" }));
        tiktok.MapGet("/api/search/general/full/", (string keyword, long? cursor, int? count, string? search_id, SocialSites s) =>
        {
            var found = s.Search(SocialSites.TikTok, keyword.Trim());
            var page = found.Skip((int)(cursor ?? 0)).Take(count ?? 20).ToList();
            var next = (int)(cursor ?? 0) + page.Count;
            return Results.Json(new
            {
                status_code = 0, has_more = next < found.Count ? 1 : 0, cursor = next,
                log_pb = new { impr_id = search_id ?? $"{DateTime.UtcNow:yyyyMMddHHmmss}{SocialSites.Hash(keyword) % 1_000_000:D6}" },
                data = page.Select(user =>
                {
                    var post = SocialSites.Hash(keyword + user.Username);
                    return new
                    {
                        type = 1,
                        item = new
                        {
                            id = (7_300_000_000_000_000_000 + post % 100_000_000_000_000_000).ToString(), desc = $"{user.Bio} #{keyword.Trim()}",
                            createTime = DateTimeOffset.UtcNow.AddHours(-(post % 2000)).ToUnixTimeSeconds(),
                            author = TikTokUser(user), authorStats = TikTokStats(user),
                            stats = new { diggCount = post % 90_000, commentCount = post % 900, playCount = post % 900_000 },
                            video = new { cover = $"https://www.tiktok.com/avatar/{post}.svg" },
                        },
                    };
                }),
            });
        });
        // A user's lists (the scene names which): the known users that the user's id, the scene and theirs pick.
        tiktok.MapGet("/api/user/list/", (string secUid, string scene, int? count, long? minCursor, SocialSites s) =>
        {
            if (s.Users(SocialSites.TikTok).FirstOrDefault(u => u.SecUid == secUid) is not { } owner)
                return Results.Json(new { statusCode = 10222, statusMsg = "user not exist" });
            var list = s.Users(SocialSites.TikTok).Where(u => u != owner && SocialSites.Hash($"{owner.Id}/{scene}/{u.Id}") % 3 == 0).OrderBy(u => u.Id).ToList();
            var page = list.Skip((int)(minCursor ?? 0)).Take(count ?? 30).ToList();
            var next = (int)(minCursor ?? 0) + page.Count;
            return Results.Json(new { statusCode = 0, hasMore = next < list.Count, minCursor = next, userList = page.Select(u => new { user = TikTokUser(u), stats = TikTokStats(u) }) });
        });

        // X's web API: the signed-in session's cookie, its CSRF token (the ct0 cookie) in x-csrf-token, and a bearer token.
        x.MapGet("/i/api/graphql/{queryId}/UserByScreenName", (string variables, HttpRequest request, SocialSites s) =>
        {
            if (!request.Headers.Authorization.ToString().StartsWith("Bearer ") || SignedIn(request, s, SocialSites.X) is null)
                return Results.StatusCode(401);
            if (request.Cookies["ct0"] is not { Length: > 0 } csrf || csrf != request.Headers["x-csrf-token"])
                return Results.StatusCode(403);
            if (s.Find(SocialSites.X, JsonDocument.Parse(variables).RootElement.GetProperty("screen_name").GetString()) is not { } user)
                return Results.Json(new { data = new { } });
            var stats = user.Stats;
            return Results.Json(new
            {
                data = new
                {
                    user = new
                    {
                        result = new
                        {
                            rest_id = user.Id.ToString(), is_blue_verified = stats.Followers > 45_000,
                            core = new { name = user.Name, screen_name = user.Username }, avatar = new { image_url = user.AvatarUrl },
                            location = new { location = user.Region }, dm_permissions = new { can_dm = true },
                            legacy = new
                            {
                                description = user.Bio, followers_count = stats.Followers, friends_count = stats.Following,
                                statuses_count = stats.Posts, favourites_count = stats.Likes,
                                created_at = user.JoinedAt.ToString("ddd MMM dd HH:mm:ss '+0000' yyyy", System.Globalization.CultureInfo.InvariantCulture),
                            },
                        },
                    },
                },
            });
        });

        // The maker's region look-up of a TikTok user (SocialDataClient).
        api.MapGet("/socialdata/tiktok/region", (long id, SocialSites s) => s.Users(SocialSites.TikTok).FirstOrDefault(u => u.Id == id) is { } user
            ? Results.Json(new { r = user.Region, l = user.Language })
            : Results.NotFound());
    }
}
