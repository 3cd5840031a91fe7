// Stand-in for the maker's server endpoints under /api/v1/ that the program's clients call
// (Norvilio.Identity AuthClient, Norvilio.Notifications, Norvilio.AssetServices AvatarProvider).
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Options;

namespace StandIn.Server;

/// <summary>The event bus: the server pushes "Received" events to a user's connections.</summary>
[Authorize]
public sealed class EventBusHub : Hub;

/// <summary>Bearer token from the Authorization header, or access_token in the query (SignalR).</summary>
public sealed class TokenAuthHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
    UrlEncoder encoder, Store store) : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "Bearer";
    bool _expired;

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string? token = Request.Headers.Authorization.ToString() is { } header && header.StartsWith("Bearer ")
            ? header["Bearer ".Length..].Trim()
            : Request.Query["access_token"];
        if (string.IsNullOrEmpty(token))
            return Task.FromResult(AuthenticateResult.NoResult());
        var session = store.Validate(token, out _expired);
        if (session is null)
            return Task.FromResult(AuthenticateResult.Fail("invalid token"));
        var identity = new ClaimsIdentity([
            new Claim(ClaimTypes.NameIdentifier, session.User.Id.ToString()),
            new Claim("jti", session.Id),
        ], SchemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }

    protected override Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        Response.StatusCode = 401;
        return Response.WriteAsJsonAsync(new ApiErrorBody(ApiErrorException.Auth,
            _expired ? AuthError.TicketExpired : AuthError.TicketInvalid, AuthError.Describe(_expired ? AuthError.TicketExpired : AuthError.TicketInvalid)));
    }
}

public record ApiErrorBody([property: JsonPropertyName("c")] int Code, [property: JsonPropertyName("s")] int SubCode,
    [property: JsonPropertyName("m")] string? Message);

public record SendCodeRequest(string? UserName, int Type);
public record SignUpRequest(string? UserName, string? Password, string? VerificationCode, string? NickName);
public record TokenRequest(
    [property: JsonPropertyName("grant_type")] string? GrantType,
    [property: JsonPropertyName("app_id")] long? AppId,
    [property: JsonPropertyName("device_id")] Guid? DeviceId,
    [property: JsonPropertyName("device_info")] string? DeviceInfo,
    [property: JsonPropertyName("username")] string? UserName,
    [property: JsonPropertyName("password")] string? Password);
public record RefreshRequest([property: JsonPropertyName("refresh_token")] string? RefreshToken);

public static class IdentityEndpoints
{
    static object Token(Session session) => new Dictionary<string, object>
    {
        ["access_token"] = session.AccessToken,
        ["refresh_token"] = session.RefreshToken,
        ["expires_in"] = Store.TokenLifetimeSeconds,
        ["token_type"] = "Bearer",
    };

    static Guid UserId(ClaimsPrincipal user) => Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!);

    public static void Map(RouteGroupBuilder api)
    {
        api.AddEndpointFilter(async (context, next) =>
        {
            try
            {
                return await next(context);
            }
            catch (ApiErrorException ex)
            {
                return Results.Json(new ApiErrorBody(ex.Code, ex.SubCode, ex.Description), statusCode: 400);
            }
        });

        api.MapPost("/auth/vcode", (SendCodeRequest request, Store store) =>
        {
            store.SendCode(request.UserName, request.Type);
            return Results.Ok();
        });
        api.MapPost("/auth/signup", (SignUpRequest request, Store store) =>
        {
            store.SignUp(request.UserName, request.Password, request.VerificationCode, request.NickName);
            return Results.Ok();
        });
        api.MapPost("/auth/token", (TokenRequest request, Store store) => Results.Json(Token(
            store.SignIn(request.GrantType, request.UserName, request.Password, request.DeviceId, request.DeviceInfo, request.AppId))));
        api.MapPost("/auth/token/refresh", (RefreshRequest request, Store store) => Results.Json(Token(store.Refresh(request.RefreshToken))));
        api.MapPost("/auth/revoke", (ClaimsPrincipal user, Store store) =>
        {
            store.Revoke(user.FindFirstValue("jti")!);
            return Results.Ok();
        }).RequireAuthorization();
        api.MapGet("/auth/user", (ClaimsPrincipal user, Store store, IConfiguration configuration) =>
        {
            var u = store.GetUser(UserId(user));
            // Billing answers unpaid: no subscription, no trial, not internal, whatever the user.
            return Results.Json(new Dictionary<string, object?>
            {
                ["u"] = new
                {
                    id = u.Id,
                    userName = u.UserName,
                    nickName = u.NickName,
                    type = 0,
                    shareCode = u.ShareCode,
                    isInternalUser = false,
                    isTrialed = false,
                    trialEndedAt = 0L,
                    subscriptions = Array.Empty<object>(),
                    permissions = ObjectStorage.IsTemplateManager(configuration, u.UserName) ? ["ones:template.managed"] : Array.Empty<string>(),
                },
                ["b"] = new Dictionary<string, object?> { ["i"] = Guid.Empty, ["n"] = "Norvilio" },
                ["c"] = new { },
            });
        }).RequireAuthorization();
        api.MapGet("/brand/{id:guid}/logo", (Guid id, Images images) => Results.File(images.Logo(id), "image/png"));
    }
}

public static class NotificationEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapGet("/notifications", (ClaimsPrincipal user, Store store) =>
            store.GetNotifications(Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!))
                .Select(x => new Dictionary<string, object> { ["i"] = x.Id, ["t"] = x.Title, ["b"] = x.Body, ["at"] = x.CreatedAt, ["r"] = x.IsRead }))
            .RequireAuthorization();
        api.MapPost("/notifications/read", (ClaimsPrincipal user, Store store) =>
        {
            store.MarkNotificationsRead(Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!));
            return Results.Ok();
        }).RequireAuthorization();
    }
}

public static class AssetEndpoints
{
    public static void Map(RouteGroupBuilder api)
    {
        api.MapGet("/assets/avatar/random", (string? tags, HttpRequest request, Images images) =>
        {
            var id = images.RandomAvatar(tags?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? []);
            return Results.Json(new Dictionary<string, object>
            {
                ["id"] = id,
                ["raw_url"] = $"{request.Scheme}://{request.Host}{request.PathBase}/api/v1/assets/avatar?id={id}",
            });
        });
        api.MapGet("/assets/avatar", (Guid id, Images images) =>
            images.GetAvatar(id) is { } png ? Results.File(png, "image/png") : Results.NotFound());
    }
}
