// Stand-in for the maker's OneSite service (ServerAddress, /api/v1/site): each user's sites and the shared
// site templates, with their documents (the designer's JSON), kept in memory. A new site starts with its
// template's document, a blank one with an empty document. Templates are changed by the template managers
// (setting TemplateManagers); other users read the live ones.
using System.Security.Claims;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace StandIn.Server;

public record OneSiteCreateRequest([property: JsonPropertyName("n")] string Name,
    [property: JsonPropertyName("d")] string? Description, [property: JsonPropertyName("t")] long? TemplateId);
public record OneSiteUpdateRequest([property: JsonPropertyName("n")] string Name, [property: JsonPropertyName("d")] string? Description,
    [property: JsonPropertyName("p")] string? Path, [property: JsonPropertyName("dm")] string? Domain,
    [property: JsonPropertyName("cn")] string? CertName, [property: JsonPropertyName("cp")] string? CertPass,
    [property: JsonPropertyName("c")] byte[]? Cert);
public record OneSiteLiveRequest([property: JsonPropertyName("l")] bool Live);

public sealed class OneSiteRecord
{
    [JsonPropertyName("i")] public long Id { get; init; }
    /// <summary>The owner, whose CDN folder holds the site's own resources.</summary>
    [JsonPropertyName("tn")] public Guid UserId { get; init; }
    [JsonIgnore] public bool IsTemplate { get; init; }
    [JsonPropertyName("n")] public required string Name { get; set; }
    [JsonPropertyName("d")] public string? Description { get; set; }
    [JsonPropertyName("p")] public string? Path { get; set; }
    [JsonPropertyName("dm")] public string? Domain { get; set; }
    [JsonPropertyName("cn")] public string? CertName { get; set; }
    [JsonPropertyName("cp")] public string? CertPass { get; set; }
    [JsonIgnore] public byte[]? Cert { get; set; }
    [JsonPropertyName("l")] public bool Live { get; set; }
    [JsonIgnore] public JsonObject Document { get; set; } = [];
}

public sealed partial class OneSites
{
    /// <summary>Welrevel ApiErrorCode.OneSiteError and Norvilio.OneSite.OneSiteErrorCode.</summary>
    const int OneSiteError = 130, SitePathInvalid = 2, SitePathAreadyExists = 3;

    readonly List<OneSiteRecord> _sites = [];
    readonly Lock _lock = new();
    long _id;

    [GeneratedRegex("^[a-z0-9][a-z0-9-]{3,29}$")]
    private static partial Regex PathRegex();

    /// <summary>The site of the user, or a template: any to a manager, a live one to the others.</summary>
    OneSiteRecord? Find(Guid userId, bool manager, bool template, long id, bool change = false) =>
        _sites.FirstOrDefault(x => x.Id == id && x.IsTemplate == template
            && (template ? manager || !change && x.Live : x.UserId == userId));

    public List<OneSiteRecord> List(Guid userId, bool manager, bool template, bool liveOnly)
    {
        lock (_lock)
            return [.. _sites.Where(x => x.IsTemplate == template && (template ? (manager && !liveOnly) || x.Live : x.UserId == userId))];
    }

    /// <summary>The new site's id; null when the template is unknown, or a non-manager creates a template.</summary>
    public long? Create(Guid userId, bool manager, bool template, OneSiteCreateRequest request)
    {
        lock (_lock)
        {
            if (template && !manager)
                return null;
            var from = request.TemplateId is { } templateId ? Find(userId, manager, true, templateId) : null;
            if (request.TemplateId is not null && from is null)
                return null;
            var site = new OneSiteRecord
            {
                Id = ++_id, UserId = userId, IsTemplate = template, Name = request.Name, Description = request.Description,
                Document = (JsonObject?)from?.Document.DeepClone() ?? [],
            };
            _sites.Add(site);
            return site.Id;
        }
    }

    public JsonObject? Get(Guid userId, bool manager, bool template, long id)
    {
        lock (_lock)
            return (JsonObject?)Find(userId, manager, template, id)?.Document.DeepClone();
    }

    /// <summary>A path is 4 to 30 lower-case letters, digits and dashes, not used by another site of its kind.</summary>
    public bool Update(Guid userId, bool manager, bool template, long id, OneSiteUpdateRequest request)
    {
        lock (_lock)
        {
            if (Find(userId, manager, template, id, true) is not { } site)
                return false;
            if (request.Path is not null && !PathRegex().IsMatch(request.Path))
                throw new ApiErrorException(OneSiteError, SitePathInvalid, "网址只能由 4 到 30 个小写字母、数字和 - 组成");
            if (request.Path is not null && _sites.Any(x => x != site && x.IsTemplate == template && x.Path == request.Path))
                throw new ApiErrorException(OneSiteError, SitePathAreadyExists, "网址已被使用");
            site.Name = request.Name;
            site.Description = request.Description;
            site.Path = request.Path;
            site.Domain = request.Domain;
            site.CertName = request.CertName;
            site.CertPass = request.CertPass;
            site.Cert = request.Cert ?? (request.CertName is null ? null : site.Cert);
            return true;
        }
    }

    public bool Change(Guid userId, bool manager, bool template, long id, Action<OneSiteRecord> change)
    {
        lock (_lock)
        {
            if (Find(userId, manager, template, id, true) is not { } site)
                return false;
            change(site);
            return true;
        }
    }

    public bool Delete(Guid userId, bool manager, bool template, long id)
    {
        lock (_lock)
            return Find(userId, manager, template, id, true) is { } site && _sites.Remove(site);
    }
}

public static class OneSiteEndpoints
{
    static Guid UserId(ClaimsPrincipal user) => Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!);

    static bool Manager(ClaimsPrincipal user, HttpContext http) => ObjectStorage.IsTemplateManager(
        http.RequestServices.GetRequiredService<IConfiguration>(), http.RequestServices.GetRequiredService<Store>().GetUser(UserId(user)).UserName);

    static IResult Done(bool done) => done ? Results.Ok() : Results.NotFound();

    /// <summary>The same calls on "site" (the user's sites) and "site/template" (the templates).</summary>
    public static void MapOneSite(this RouteGroupBuilder api)
    {
        var sites = new OneSites();
        foreach (var template in new[] { false, true })
        {
            var group = api.MapGroup(template ? "/site/template" : "/site").RequireAuthorization();
            group.MapGet("", (bool? live, ClaimsPrincipal user, HttpContext http) =>
                Results.Json(sites.List(UserId(user), Manager(user, http), template, live == true)));
            group.MapPost("", (OneSiteCreateRequest request, ClaimsPrincipal user, HttpContext http) =>
                sites.Create(UserId(user), Manager(user, http), template, request) is { } id ? Results.Json(id) : Results.NotFound());
            group.MapGet("/{id:long}", (long id, ClaimsPrincipal user, HttpContext http) =>
                sites.Get(UserId(user), Manager(user, http), template, id) is { } document ? Results.Json(document) : Results.NotFound());
            group.MapPut("/{id:long}", (long id, OneSiteUpdateRequest request, ClaimsPrincipal user, HttpContext http) =>
                Done(sites.Update(UserId(user), Manager(user, http), template, id, request)));
            group.MapPost("/{id:long}/live", (long id, OneSiteLiveRequest request, ClaimsPrincipal user, HttpContext http) =>
                Done(sites.Change(UserId(user), Manager(user, http), template, id, x => x.Live = request.Live)));
            group.MapPut("/{id:long}/content", (long id, JsonObject document, ClaimsPrincipal user, HttpContext http) =>
                Done(sites.Change(UserId(user), Manager(user, http), template, id, x => x.Document = document)));
            group.MapDelete("/{id:long}", (long id, ClaimsPrincipal user, HttpContext http) =>
                Done(sites.Delete(UserId(user), Manager(user, http), template, id)));
        }
    }
}
