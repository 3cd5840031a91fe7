// Stand-in for the maker's object storage service (OmniAddress, /api/v1/oss) and its storage host
// (/storage): upload sessions, the stored files by SHA-256, and each user's resources and categories,
// kept in memory. Public resources and categories are seen by every user and changed by the template
// managers (the user names in the TemplateManagers setting). Also the CDN (/{tenant}/thumb, /{tenant}/media,
// /public/...): a picture is its own thumbnail, a video gets a drawn one.
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json.Serialization;

namespace StandIn.Server;

public record OssUploadInitRequest([property: JsonPropertyName("n")] string FileName, [property: JsonPropertyName("h")] string Hash,
    [property: JsonPropertyName("d")] int Duration, [property: JsonPropertyName("m")] int MediaType,
    [property: JsonPropertyName("w")] int Width, [property: JsonPropertyName("ht")] int Height,
    [property: JsonPropertyName("s")] long TotalSize, [property: JsonPropertyName("st")] int StorageType);
public record OssResourceCreationRequest([property: JsonPropertyName("s")] int StorageType,
    [property: JsonPropertyName("c")] long? CategoryId, [property: JsonPropertyName("u")] List<Guid> UploadIds);
public record OssNameRequest([property: JsonPropertyName("n")] string Name);
public record OssCategoryRequest([property: JsonPropertyName("n")] string Name, [property: JsonPropertyName("s")] int StorageType);
public record OssIdsRequest([property: JsonPropertyName("i")] List<long> Ids);

public sealed record OssUpload(Guid Id, Guid UserId, OssUploadInitRequest Init)
{
    public bool Stored { get; set; }
}

public sealed class OssCategory
{
    [JsonPropertyName("i")] public long Id { get; init; }
    [JsonIgnore] public Guid UserId { get; init; }
    [JsonPropertyName("s")] public int StorageType { get; init; }
    [JsonPropertyName("n")] public required string Name { get; set; }
    [JsonPropertyName("t")] public long CreatedAt { get; init; }
}

public sealed class OssResource
{
    [JsonPropertyName("i")] public long Id { get; init; }
    [JsonIgnore] public Guid UserId { get; init; }
    [JsonPropertyName("s")] public int StorageType { get; init; }
    [JsonPropertyName("c")] public long? CategoryId { get; set; }
    [JsonPropertyName("t")] public long CreatedAt { get; init; }
    [JsonPropertyName("n")] public required string FileName { get; set; }
    [JsonPropertyName("h")] public required string Hash { get; init; }
    [JsonPropertyName("m")] public int MediaType { get; init; }
    [JsonPropertyName("z")] public long Size { get; init; }
    [JsonPropertyName("d")] public int Duration { get; init; }
    [JsonPropertyName("w")] public int Width { get; init; }
    [JsonPropertyName("ht")] public int Height { get; init; }
}

public sealed class ObjectStorage
{
    /// <summary>OssResourceStorageType.Public.</summary>
    const int Public = 1;
    readonly Dictionary<string, byte[]> _files = [];
    readonly Dictionary<Guid, OssUpload> _uploads = [];
    readonly List<OssCategory> _categories = [];
    readonly List<OssResource> _resources = [];
    readonly Lock _lock = new();
    long _id;

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    /// <summary>Object storage errors (Welrevel ApiErrorCode.ObjectStorageError).</summary>
    const int StorageError = 110;

    /// <summary>A new session; it is already stored when a file with that hash is. Empty files, files
    /// over the limits of Norvilio.ObjectStorage.OssDefaults and, for the library (storage type 1
    /// personal, 2 public), content it already holds (OssErrorCode.FileHashAreadyExists) are refused.</summary>
    public OssUpload InitUpload(Guid userId, OssUploadInitRequest init)
    {
        if (init.TotalSize <= 0)
            throw new ApiErrorException(StorageError, 0, "文件为空");
        if (init.TotalSize > (init.MediaType == 1 ? 200L << 20 : 8L << 20))
            throw new ApiErrorException(StorageError, 0, init.MediaType == 1 ? "视频不能超过 200 MB" : "图片不能超过 8 MB");
        lock (_lock)
        {
            if (init.StorageType is 1 or 2 && _resources.Any(x => x.Hash == init.Hash
                    && (init.StorageType == 2 ? x.StorageType == Public : x.StorageType != Public && x.UserId == userId)))
                throw new ApiErrorException(StorageError, 0, "文件已存在");
            var upload = new OssUpload(Guid.NewGuid(), userId, init) { Stored = _files.ContainsKey(init.Hash) };
            _uploads[upload.Id] = upload;
            return upload;
        }
    }

    public bool CancelUpload(Guid userId, Guid uploadId)
    {
        lock (_lock)
            return _uploads.TryGetValue(uploadId, out var upload) && upload.UserId == userId && _uploads.Remove(uploadId);
    }

    /// <summary>Keeps the bytes if they are what the session announced; null, or why not.</summary>
    public string? Store(Guid uploadId, byte[] bytes)
    {
        var hash = Convert.ToHexStringLower(SHA256.HashData(bytes));
        lock (_lock)
        {
            if (!_uploads.TryGetValue(uploadId, out var upload))
                return "no such upload";
            if (bytes.Length != upload.Init.TotalSize || hash != upload.Init.Hash)
                return "content does not match the announced size and hash";
            _files[hash] = bytes;
            upload.Stored = true;
            return null;
        }
    }

    public byte[]? GetFile(string hash)
    {
        lock (_lock)
            return _files.GetValueOrDefault(hash);
    }

    public (List<OssCategory>, List<OssResource>) GetResources(Guid userId)
    {
        lock (_lock)
            return ([.. _categories.Where(x => x.UserId == userId || x.StorageType == Public)],
                [.. _resources.Where(x => x.UserId == userId || x.StorageType == Public)]);
    }

    /// <summary>One resource per stored upload of the user; null when one is unknown or not stored.</summary>
    public List<OssResource>? CreateResources(Guid userId, OssResourceCreationRequest request)
    {
        lock (_lock)
        {
            var uploads = request.UploadIds.Select(_uploads.GetValueOrDefault).ToList();
            if (uploads.Any(x => x is not { Stored: true } || x.UserId != userId))
                return null;
            var created = uploads.Select(x => new OssResource
            {
                Id = ++_id, UserId = userId, StorageType = request.StorageType, CreatedAt = Now,
                CategoryId = request.CategoryId is 0 ? null : request.CategoryId,
                FileName = x!.Init.FileName, Hash = x.Init.Hash, MediaType = x.Init.MediaType, Size = x.Init.TotalSize,
                Duration = x.Init.Duration, Width = x.Init.Width, Height = x.Init.Height,
            }).ToList();
            foreach (var upload in uploads)
                _uploads.Remove(upload!.Id);
            _resources.AddRange(created);
            return created;
        }
    }

    public long CreateCategory(Guid userId, string name, int storageType)
    {
        lock (_lock)
        {
            var category = new OssCategory { Id = ++_id, UserId = userId, StorageType = storageType, Name = name, CreatedAt = Now };
            _categories.Add(category);
            return category.Id;
        }
    }

    public bool RenameCategory(Guid userId, bool manager, long id, string name) => Change(_categories, userId, manager, [id], x => x.Name = name);

    public bool RenameResource(Guid userId, bool manager, long id, string name) => Change(_resources, userId, manager, [id], x => x.FileName = name);

    /// <summary>Category 0 or none is 未分类.</summary>
    public bool Move(Guid userId, bool manager, List<long> ids, long? categoryId) =>
        Change(_resources, userId, manager, ids, x => x.CategoryId = categoryId is 0 ? null : categoryId);

    /// <summary>Its resources become uncategorised.</summary>
    public bool DeleteCategory(Guid userId, bool manager, long id) => Change(_categories, userId, manager, [id], x =>
    {
        _categories.Remove(x);
        foreach (var resource in _resources.Where(r => r.CategoryId == id))
            resource.CategoryId = null;
    });

    public bool DeleteResources(Guid userId, bool manager, List<long> ids) => Change(_resources, userId, manager, ids, x => _resources.Remove(x));

    /// <summary>Applies the change to the items with these ids, if the user may change all of them:
    /// the user's own, and the public ones for a template manager.</summary>
    bool Change<T>(List<T> items, Guid userId, bool manager, List<long> ids, Action<T> change) where T : class
    {
        lock (_lock)
        {
            var found = items.Where(x => ids.Contains(Id(x)) && (UserId(x) == userId || manager && IsPublic(x))).ToList();
            if (found.Count != ids.Distinct().Count())
                return false;
            found.ForEach(change);
            return true;
        }
    }

    static long Id(object x) => x is OssResource r ? r.Id : ((OssCategory)x).Id;
    static Guid UserId(object x) => x is OssResource r ? r.UserId : ((OssCategory)x).UserId;
    static bool IsPublic(object x) => (x is OssResource r ? r.StorageType : ((OssCategory)x).StorageType) == Public;

    /// <summary>The CDN's file of a resource: its thumbnail, or its bytes by hash; null when unknown.</summary>
    public (byte[] Bytes, string ContentType)? GetCdnFile(string tenant, string kind, string name)
    {
        lock (_lock)
        {
            var resource = kind == "thumb"
                ? _resources.FirstOrDefault(x => $"{x.Id}.jpg" == name)
                : _resources.FirstOrDefault(x => x.Hash == name);
            if (resource is null || (tenant == "public" ? resource.StorageType != Public : resource.UserId.ToString() != tenant)
                || !_files.TryGetValue(resource.Hash, out var bytes))
                return null;
            if (resource.MediaType == 1 && kind == "thumb")
                return (VideoThumbnail, "image/svg+xml");
            return (bytes, resource.MediaType == 1 ? "video/mp4" : MimeOf(resource.FileName));
        }
    }

    static string MimeOf(string fileName) => Path.GetExtension(fileName).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".svg" => "image/svg+xml",
        ".webp" => "image/webp",
        ".gif" => "image/gif",
        _ => "image/jpeg",
    };

    static readonly byte[] VideoThumbnail =
        "<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 160 90'><rect width='160' height='90' fill='#1e293b'/><path d='M68 30v30l26-15z' fill='#fff'/></svg>"u8.ToArray();

    /// <summary>The template managers (setting TemplateManagers: user names, comma separated) have
    /// the permission ones:template.managed.</summary>
    public static bool IsTemplateManager(IConfiguration configuration, string userName) =>
        (configuration["TemplateManagers"] ?? "").Split(',', StringSplitOptions.TrimEntries).Contains(userName, StringComparer.OrdinalIgnoreCase);
}

public static class ObjectStorageEndpoints
{
    static Guid UserId(ClaimsPrincipal user) => Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!);

    static IResult Done(bool done) => done ? Results.Ok() : Results.NotFound();

    static bool Manager(ClaimsPrincipal user, HttpContext http) => ObjectStorage.IsTemplateManager(
        http.RequestServices.GetRequiredService<IConfiguration>(), http.RequestServices.GetRequiredService<Store>().GetUser(UserId(user)).UserName);

    public static void Map(WebApplication app, RouteGroupBuilder api)
    {
        var oss = api.MapGroup("/oss").RequireAuthorization();
        oss.MapPost("/upload", (OssUploadInitRequest request, ClaimsPrincipal user, HttpRequest http, ObjectStorage storage) =>
        {
            var upload = storage.InitUpload(UserId(user), request);
            return Results.Json(new Dictionary<string, object?>
            {
                ["u"] = upload.Stored ? null : $"{http.Scheme}://{http.Host}{http.PathBase}/storage/{upload.Id}",
                ["i"] = upload.Id,
            });
        });
        oss.MapDelete("/upload/{id:guid}", (Guid id, ClaimsPrincipal user, ObjectStorage storage) => Done(storage.CancelUpload(UserId(user), id)));
        oss.MapGet("/resource", (ClaimsPrincipal user, ObjectStorage storage) =>
        {
            var (categories, resources) = storage.GetResources(UserId(user));
            return Results.Json(new Dictionary<string, object> { ["tn"] = UserId(user), ["c"] = categories, ["r"] = resources });
        });
        oss.MapPost("/resource", (OssResourceCreationRequest request, ClaimsPrincipal user, ObjectStorage storage) =>
            storage.CreateResources(UserId(user), request) is { } created
                ? Results.Json(new Dictionary<string, object>
                {
                    ["t"] = created.FirstOrDefault()?.CreatedAt ?? 0,
                    ["i"] = created.Select((x, i) => new Dictionary<string, object> { ["i"] = x.Id, ["u"] = request.UploadIds[i] }),
                })
                : Results.NotFound());
        oss.MapPut("/resource/{id:long}", (long id, OssNameRequest request, ClaimsPrincipal user, HttpContext http, ObjectStorage storage) =>
            Done(storage.RenameResource(UserId(user), Manager(user, http), id, request.Name)));
        oss.MapPost("/resource/move", (long? category, OssIdsRequest request, ClaimsPrincipal user, HttpContext http, ObjectStorage storage) =>
            Done(storage.Move(UserId(user), Manager(user, http), request.Ids, category)));
        oss.MapDelete("/resource/{id:long}", (long id, ClaimsPrincipal user, HttpContext http, ObjectStorage storage) =>
            Done(storage.DeleteResources(UserId(user), Manager(user, http), [id])));
        oss.MapPost("/resource/delete", (OssIdsRequest request, ClaimsPrincipal user, HttpContext http, ObjectStorage storage) =>
            Done(storage.DeleteResources(UserId(user), Manager(user, http), request.Ids)));
        oss.MapPost("/category", (OssCategoryRequest request, ClaimsPrincipal user, ObjectStorage storage) =>
            Results.Json(new Dictionary<string, object> { ["i"] = storage.CreateCategory(UserId(user), request.Name, request.StorageType) }));
        oss.MapPut("/category/{id:long}", (long id, OssNameRequest request, ClaimsPrincipal user, HttpContext http, ObjectStorage storage) =>
            Done(storage.RenameCategory(UserId(user), Manager(user, http), id, request.Name)));
        oss.MapDelete("/category/{id:long}", (long id, ClaimsPrincipal user, HttpContext http, ObjectStorage storage) =>
            Done(storage.DeleteCategory(UserId(user), Manager(user, http), id)));

        // The storage host: the upload url takes the whole file (a video up to 200 MB), sent by the
        // app's page from its own origin.
        app.MapPut("/storage/{id:guid}", async (Guid id, HttpRequest http, ObjectStorage storage) =>
        {
            using var body = new MemoryStream();
            await http.Body.CopyToAsync(body);
            return storage.Store(id, body.ToArray()) is { } error ? Results.BadRequest(error) : Results.Ok();
        }).RequireCors(CorsPolicy).WithMetadata(new Microsoft.AspNetCore.Mvc.RequestSizeLimitAttribute(256L << 20));
        app.MapGet("/storage/{hash}", (string hash, ObjectStorage storage) =>
            storage.GetFile(hash) is { } bytes ? Results.File(bytes, "application/octet-stream") : Results.NotFound());
        // The CDN (Norvilio.ObjectStorage.ThumbnaiUrlHelper): {tenant}/thumb/{id}.jpg and {tenant}/media/{hash}.
        app.MapGet("/{tenant}/{kind:regex(^(thumb|media)$)}/{name}", (string tenant, string kind, string name, ObjectStorage storage) =>
            storage.GetCdnFile(tenant, kind, name) is { } file ? Results.File(file.Bytes, file.ContentType, enableRangeProcessing: true) : Results.NotFound());
    }

    public const string CorsPolicy = "storage";
}
