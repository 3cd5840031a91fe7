using System.Text.Json;
using Microsoft.Web.WebView2.Core;
using Norvilio.SocialSdk.Unofficial;
using Norvilio.Tracer;

namespace Norvilio.SocialSdk.Automation;

/// <summary>
/// The simulator of the built-in virtual platform. Its site is a page the simulator serves itself
/// to the account's browser (no request leaves the machine); the site keeps its users in the
/// page's local storage, so each browser environment has its own. Users are made up from the
/// user name at their first sign-in, except a generated virtual account's, which the site starts with, signed in.
/// </summary>
internal sealed class VirtualSocialSimulator(ISimulationContext context) : ISocialSimulator
{
    public const string SiteUrl = "https://virtual.social.local/";

    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<CoreWebView2, object> Served = new();

    public async Task<UnofficialUserInfo?> LoginAsync(CancellationToken cancellationToken)
    {
        var user = await GetLoginUserAsync(cancellationToken).ConfigureAwait(false);
        if (user != null)
        {
            return user;
        }

        var credential = context.AccountCredential;
        var username = credential?.Username ?? credential?.RawId;
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(credential?.Password))
        {
            context.Tracer?.Warning("缺少账号或密码，无法登录");
            return null;
        }

        user = ToUserInfo(await Browser.EvaluateAsync<JsonElement>(
            $"virtualSocial.login({JsonSerializer.Serialize(username)}, {JsonSerializer.Serialize(credential.Password)})").ConfigureAwait(false));
        if (user == null)
        {
            context.Tracer?.Warning("账号或密码错误");
        }

        await context.ScreenshotAsync(cancellationToken).ConfigureAwait(false);
        return user;
    }

    public async Task<UnofficialUserInfo?> GetLoginUserAsync(CancellationToken cancellationToken)
    {
        await OpenAsync(cancellationToken).ConfigureAwait(false);
        return ToUserInfo(await Browser.EvaluateAsync<JsonElement>("virtualSocial.user()").ConfigureAwait(false));
    }

    public async Task AuthorizeApiAsync(CancellationToken cancellationToken)
    {
        await UpdateAsync(new { authorized = true }, cancellationToken).ConfigureAwait(false);
    }

    public Task UpdateProfileAsync(string? fullname, string? firstName, string? lastName, string? bio,
        CancellationToken cancellationToken)
    {
        var name = string.IsNullOrWhiteSpace(fullname) ? $"{firstName} {lastName}".Trim() : fullname;
        return UpdateAsync(new { name = string.IsNullOrWhiteSpace(name) ? null : name, bio }, cancellationToken);
    }

    public async Task UpdateAvatarAsync(string? filename, IReadOnlySet<string>? tags, CancellationToken cancellationToken)
    {
        string avatar;
        if (filename != null)
        {
            var bytes = await File.ReadAllBytesAsync(filename, cancellationToken).ConfigureAwait(false);
            var type = Path.GetExtension(filename).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".webp" => "image/webp",
                ".svg" => "image/svg+xml",
                _ => "image/jpeg",
            };
            avatar = $"data:{type};base64,{Convert.ToBase64String(bytes)}";
        }
        else
        {
            avatar = GenerateAvatar(Random.Shared.Next(360));
        }

        await UpdateAsync(new { avatar }, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The post is kept by the site with the files' names and sizes (the files are read here, so a
    /// missing one fails the post).
    /// </summary>
    public async Task PublishPostAsync(string? text, IReadOnlyList<string> files, bool disableComment, CancellationToken cancellationToken)
    {
        var media = files.Select(file =>
        {
            var info = new FileInfo(file);
            if (!info.Exists)
            {
                throw new SimulateException(SimulateErrorCode.FileNotFound, $"素材文件不存在：{file}");
            }

            return new { name = info.Name, size = info.Length, video = info.Extension.Equals(".mp4", StringComparison.OrdinalIgnoreCase) };
        }).ToList();
        if (await LoginAsync(cancellationToken).ConfigureAwait(false) == null)
        {
            throw new SimulateException(SimulateErrorCode.NotLoggedIn, "账号未登录");
        }

        var post = await Browser.EvaluateAsync<JsonElement>(
            $"virtualSocial.post({JsonSerializer.Serialize(new { text, media, disableComment })})").ConfigureAwait(false);
        if (post.ValueKind != JsonValueKind.Object)
        {
            throw new SimulateException(SimulateErrorCode.NotLoggedIn, "账号未登录");
        }

        context.Tracer?.Info($"已发布帖子 {post.GetProperty("id").GetInt64()}");
        await context.ScreenshotAsync(cancellationToken).ConfigureAwait(false);
    }

    private Lantern.AsService.BrowserSimulator Browser
        => context.Browser ?? throw new InvalidOperationException("浏览器环境未打开");

    private async Task UpdateAsync(object patch, CancellationToken cancellationToken)
    {
        await OpenAsync(cancellationToken).ConfigureAwait(false);
        var user = await Browser.EvaluateAsync<JsonElement>($"virtualSocial.update({JsonSerializer.Serialize(patch)})")
            .ConfigureAwait(false);
        if (user.ValueKind != JsonValueKind.Object)
        {
            throw new InvalidOperationException("账号未登录");
        }

        await context.ScreenshotAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Opens the site in the account's page, serving it there first.
    /// </summary>
    private async Task OpenAsync(CancellationToken cancellationToken)
    {
        var webView = Browser.WebView;
        if (Served.TryAdd(webView, Served))
        {
            webView.AddWebResourceRequestedFilter(SiteUrl + "*", CoreWebView2WebResourceContext.All);
            webView.WebResourceRequested += (_, e) =>
            {
                if (e.Request.Uri.StartsWith(SiteUrl, StringComparison.Ordinal))
                {
                    e.Response = webView.Environment.CreateWebResourceResponse(
                        new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Page)), 200, "OK",
                        "Content-Type: text/html; charset=utf-8");
                }
            };
        }

        await Browser.NavigateAsync(SiteUrl, cancellationToken).ConfigureAwait(false);
        // A generated virtual account is signed in from the start: the site first meets it as its signed-in user.
        if (context.ExtensionData.TryGetValue("virtual.name", out var name) && context.AccountCredential is { } credential)
        {
            await Browser.EvaluateAsync<object?>($"virtualSocial.seed({JsonSerializer.Serialize(new { id = credential.RawId, username = credential.Username, password = credential.Password, name })})").ConfigureAwait(false);
        }
    }

    private static UnofficialUserInfo? ToUserInfo(JsonElement user)
        => user.ValueKind != JsonValueKind.Object
            ? null
            : new UnofficialUserInfo
            {
                Id = user.GetProperty("id").GetInt64(),
                Username = user.GetProperty("username").GetString(),
                Name = user.GetProperty("name").GetString(),
                Bio = user.GetProperty("bio").GetString(),
                AvatarUrl = user.GetProperty("avatar").GetString(),
            };

    /// <summary>
    /// A round avatar with a face-like mark in the given hue.
    /// </summary>
    internal static string GenerateAvatar(int hue)
    {
        var svg = $"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 64 64'><circle cx='32' cy='32' r='32' fill='hsl({hue},60%,75%)'/>" +
                  $"<circle cx='32' cy='26' r='12' fill='hsl({hue},40%,35%)'/><ellipse cx='32' cy='56' rx='20' ry='14' fill='hsl({hue},40%,35%)'/></svg>";
        return "data:image/svg+xml;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(svg));
    }

    /// <summary>
    /// The whole virtual site: users by name in local storage, the signed-in one shown.
    /// </summary>
    private const string Page = """
        <!doctype html>
        <html><head><meta charset="utf-8"><title>Virtual Social</title></head>
        <body style="font-family:sans-serif"><div id="app"></div>
        <script>
        const first = ['Alex','Sam','Jamie','Robin','Taylor','Jordan','Casey','Morgan','Riley','Avery'];
        const last = ['Lee','Chen','Garcia','Smith','Wang','Brown','Kim','Lopez','Martin','Young'];
        const hash = s => [...s].reduce((h, c) => (h * 31 + c.charCodeAt(0)) >>> 0, 7);
        const users = () => JSON.parse(localStorage.getItem('vs-users') || '{}');
        const save = all => localStorage.setItem('vs-users', JSON.stringify(all));
        window.virtualSocial = {
          user() { const name = localStorage.getItem('vs-session'); return name ? users()[name] ?? null : null; },
          login(username, password) {
            const all = users();
            let user = all[username];
            if (!user) {
              const h = hash(username);
              user = all[username] = { id: 100000 + h % 900000, username, password, name: first[h % 10] + ' ' + last[(h >> 4) % 10],
                bio: '', avatar: '', authorized: false };
              save(all);
            } else if (user.password !== password) {
              return null;
            }
            localStorage.setItem('vs-session', username);
            render();
            return user;
          },
          update(patch) {
            const user = this.user();
            if (!user) return null;
            const all = users();
            for (const [k, v] of Object.entries(patch)) if (v !== null && v !== undefined) all[user.username][k] = v;
            save(all);
            render();
            return all[user.username];
          },
          post(p) {
            const user = this.user();
            if (!user) return null;
            const all = users();
            const item = { id: Date.now(), ...p, createdAt: new Date().toISOString() };
            (all[user.username].posts ??= []).unshift(item);
            save(all);
            render();
            return item;
          },
          logout() { localStorage.removeItem('vs-session'); render(); },
          seed(user) {
            const all = users();
            if (all[user.username]) return;
            all[user.username] = { ...user, id: +user.id, bio: '', avatar: '', authorized: false };
            save(all);
            localStorage.setItem('vs-session', user.username);
            render();
          },
        };
        function render() {
          const u = virtualSocial.user();
          const app = document.getElementById('app');
          app.innerHTML = u
            ? `<div id="profile"><img id="avatar" width="64" height="64"><h1 id="name"></h1><div id="username"></div><p id="bio"></p><div id="posts"></div></div>`
            : `<form id="login"><h1>Virtual Social</h1><input id="user"><input id="password" type="password"><button>Sign in</button></form>`;
          if (u) {
            document.getElementById('avatar').src = u.avatar;
            document.getElementById('name').textContent = u.name;
            document.getElementById('username').textContent = '@' + u.username;
            document.getElementById('bio').textContent = u.bio;
            for (const p of u.posts ?? []) {
              const div = document.createElement('div');
              div.className = 'post';
              div.textContent = [p.text, ...p.media.map(m => (m.video ? '[video] ' : '[image] ') + m.name)].filter(x => x).join('\n');
              document.getElementById('posts').append(div);
            }
          } else {
            document.getElementById('login').onsubmit = e => { e.preventDefault(); virtualSocial.login(user.value, password.value); };
          }
        }
        render();
        </script></body></html>
        """;
}
