// Stand-in for the maker's account service: users, verification codes, sessions (JWT) and
// notifications, kept in memory. Billing answers unpaid: no user has a subscription or a trial.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.SignalR;

namespace StandIn.Server;

public sealed class ApiErrorException(int code, int subCode, string? description = null) : Exception(description)
{
    public const int Auth = 100;
    public int Code { get; } = code;
    public int SubCode { get; } = subCode;
    public string? Description { get; } = description ?? AuthError.Describe(subCode);
}

/// <summary>The sub codes of Norvilio.Identity.AuthErrorCode that this server answers.</summary>
public static class AuthError
{
    public const int NotSupportGrant = 2, AccountNotExists = 3, UserNameMissing = 5, PasswordMissing = 8,
        PasswordInvalid = 9, UserNameOrPasswordWrong = 10, VerificationCodeMissing = 11, VerificationCodeWrong = 13,
        EmailAddressInvalid = 14, EmailAddressExists = 15, PhoneNumberInvalid = 16, PhoneNumberExists = 17,
        DeviceIdInvalid = 19, TicketExpired = 21, TicketInvalid = 22;

    public static string? Describe(int subCode) => subCode switch
    {
        NotSupportGrant => "不支持的登录方式",
        AccountNotExists => "账号不存在",
        TicketExpired => "登录已过期",
        TicketInvalid => "登录已失效",
        _ => null,
    };
}

public sealed class User
{
    public Guid Id { get; init; }
    public required string UserName { get; init; }
    public string? NickName { get; init; }
    public required byte[] Salt { get; init; }
    public required byte[] PasswordHash { get; set; }
    public required string ShareCode { get; init; }
    public long CreatedAt { get; init; }
}

public sealed class Session
{
    public required string Id { get; init; }
    public required User User { get; init; }
    public Guid DeviceId { get; init; }
    public string? DeviceInfo { get; init; }
    public long AppId { get; init; }
    public required string AccessToken { get; set; }
    public required string RefreshToken { get; set; }
    public long ExpiresAt { get; set; }
}

public sealed class Notification
{
    public long Id { get; init; }
    public Guid UserId { get; init; }
    public required string Title { get; init; }
    public required string Body { get; init; }
    public long CreatedAt { get; init; }
    public bool IsRead { get; set; }
}

public sealed partial class Store(ILogger<Store> logger, IHubContext<EventBusHub> hub)
{
    public const int TokenLifetimeSeconds = 3600;
    /// <summary>Event bus discriminator of Norvilio.Notifications.NotificationEvent.</summary>
    public const int NotificationEventType = 2;

    readonly byte[] _signingKey = RandomNumberGenerator.GetBytes(32);
    readonly ConcurrentDictionary<string, User> _users = new(StringComparer.OrdinalIgnoreCase);
    readonly ConcurrentDictionary<(string, int), (string Code, DateTimeOffset Expires)> _codes = new();
    readonly ConcurrentDictionary<string, Session> _sessions = new();
    readonly List<Notification> _notifications = [];
    long _notificationId;

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [GeneratedRegex(@"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$")]
    private static partial Regex Email();
    [GeneratedRegex(@"^(\+86)?1[3456789]\d{9}$")]
    private static partial Regex Phone();
    [GeneratedRegex(@"^(?=.*\d)(?=.*[a-zA-Z]).{6,16}$")]
    private static partial Regex Password();

    static string CheckUserName(string? userName)
    {
        userName = userName?.Trim();
        if (string.IsNullOrEmpty(userName))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.UserNameMissing);
        if (userName.Contains('@') ? !Email().IsMatch(userName) : !Phone().IsMatch(userName))
            throw new ApiErrorException(ApiErrorException.Auth,
                userName.Contains('@') ? AuthError.EmailAddressInvalid : AuthError.PhoneNumberInvalid);
        return userName;
    }

    /// <summary>Makes a 6-digit code for the user name and the purpose (VerificationCodeType) and writes it to the log.</summary>
    public string SendCode(string? userName, int type)
    {
        userName = CheckUserName(userName);
        var exists = _users.ContainsKey(userName);
        if (type == 1 && exists)
            throw new ApiErrorException(ApiErrorException.Auth,
                userName.Contains('@') ? AuthError.EmailAddressExists : AuthError.PhoneNumberExists);
        if (type != 1 && !exists)
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.AccountNotExists);
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        _codes[(userName, type)] = (code, DateTimeOffset.UtcNow.AddMinutes(10));
        logger.LogWarning("Verification code for {UserName} (type {Type}): {Code}", userName, type, code);
        return code;
    }

    void UseCode(string userName, int type, string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.VerificationCodeMissing);
        if (!_codes.TryGetValue((userName, type), out var sent) || sent.Expires < DateTimeOffset.UtcNow || sent.Code != code.Trim())
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.VerificationCodeWrong);
        _codes.TryRemove((userName, type), out _);
    }

    static byte[] Hash(string password, byte[] salt)
        => Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32);

    public User SignUp(string? userName, string? password, string? code, string? nickName)
    {
        userName = CheckUserName(userName);
        if (string.IsNullOrEmpty(password))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.PasswordMissing);
        if (!Password().IsMatch(password))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.PasswordInvalid);
        if (_users.ContainsKey(userName))
            throw new ApiErrorException(ApiErrorException.Auth,
                userName.Contains('@') ? AuthError.EmailAddressExists : AuthError.PhoneNumberExists);
        UseCode(userName, 1, code);
        var salt = RandomNumberGenerator.GetBytes(16);
        var user = new User
        {
            Id = Guid.NewGuid(),
            UserName = userName,
            NickName = nickName,
            Salt = salt,
            PasswordHash = Hash(password, salt),
            ShareCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)),
            CreatedAt = Now,
        };
        if (!_users.TryAdd(userName, user))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.EmailAddressExists);
        logger.LogInformation("Signed up {UserName} ({Id})", userName, user.Id);
        _ = NotifyAsync(user.Id, "欢迎", $"账号 {userName} 注册成功");
        return user;
    }

    /// <summary>Password ("password") or code ("vcode", the code in the password field) sign-in.</summary>
    public Session SignIn(string? grantType, string? userName, string? password, Guid? deviceId, string? deviceInfo, long? appId)
    {
        if (grantType is not ("password" or "vcode"))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.NotSupportGrant);
        userName = CheckUserName(userName);
        if (deviceId is null || deviceId == Guid.Empty)
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.DeviceIdInvalid);
        if (!_users.TryGetValue(userName, out var user))
            throw new ApiErrorException(ApiErrorException.Auth,
                grantType == "vcode" ? AuthError.AccountNotExists : AuthError.UserNameOrPasswordWrong);
        if (grantType == "vcode")
            UseCode(userName, 0, password);
        else if (string.IsNullOrEmpty(password))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.PasswordMissing);
        else if (!CryptographicOperations.FixedTimeEquals(Hash(password, user.Salt), user.PasswordHash))
            throw new ApiErrorException(ApiErrorException.Auth, AuthError.UserNameOrPasswordWrong);

        if (_sessions.Values.Any(x => x.User == user && x.DeviceId != deviceId))
            _ = NotifyAsync(user.Id, "新设备登录", $"账号已在 {deviceInfo ?? deviceId.ToString()} 登录");

        var session = new Session
        {
            Id = Guid.NewGuid().ToString(),
            User = user,
            DeviceId = deviceId.Value,
            DeviceInfo = deviceInfo,
            AppId = appId ?? 0,
            AccessToken = "",
            RefreshToken = "",
        };
        Issue(session);
        _sessions[session.Id] = session;
        logger.LogInformation("Signed in {UserName} on {Device}", userName, deviceInfo);
        return session;
    }

    public Session Refresh(string? refreshToken)
    {
        var session = _sessions.Values.FirstOrDefault(x => refreshToken != null && x.RefreshToken == refreshToken)
            ?? throw new ApiErrorException(ApiErrorException.Auth, AuthError.TicketInvalid);
        Issue(session);
        return session;
    }

    public User GetUser(Guid id) => _users.Values.First(x => x.Id == id);

    public void Revoke(string sessionId) => _sessions.TryRemove(sessionId, out _);

    void Issue(Session session)
    {
        session.ExpiresAt = Now + TokenLifetimeSeconds;
        var payload = new JsonObject
        {
            ["jti"] = session.Id,
            ["sub"] = session.User.Id.ToString(),
            ["preferred_username"] = session.User.UserName,
            ["name"] = session.User.NickName ?? session.User.UserName,
            ["role"] = "user",
            ["device_id"] = session.DeviceId.ToString(),
            ["app-id"] = session.AppId,
            ["exp"] = session.ExpiresAt,
        };
        var body = Base64Url("""{"alg":"HS256","typ":"JWT"}"""u8.ToArray()) + "." + Base64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        session.AccessToken = body + "." + Base64Url(HMACSHA256.HashData(_signingKey, Encoding.ASCII.GetBytes(body)));
        session.RefreshToken = Base64Url(RandomNumberGenerator.GetBytes(32));
    }

    static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>Checks the signature, the expiry and that the session was not revoked.</summary>
    public Session? Validate(string? token, out bool expired)
    {
        expired = false;
        var parts = token?.Split('.');
        if (parts is not { Length: 3 })
            return null;
        var signature = Base64Url(HMACSHA256.HashData(_signingKey, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1])));
        if (signature != parts[2])
            return null;
        var payload = JsonNode.Parse(Convert.FromBase64String(parts[1].Replace('-', '+').Replace('_', '/')
            .PadRight(parts[1].Length + (4 - parts[1].Length % 4) % 4, '=')))!;
        if (!_sessions.TryGetValue((string)payload["jti"]!, out var session) || session.AccessToken != token)
            return null;
        expired = (long)payload["exp"]! < Now;
        return expired ? null : session;
    }

    public async Task NotifyAsync(Guid userId, string title, string body)
    {
        Notification notification;
        lock (_notifications)
        {
            notification = new Notification { Id = ++_notificationId, UserId = userId, Title = title, Body = body, CreatedAt = Now };
            _notifications.Add(notification);
        }
        await hub.Clients.User(userId.ToString()).SendAsync("Received",
            new JsonObject { ["$type"] = NotificationEventType, ["i"] = notification.Id, ["t"] = title, ["b"] = body, ["at"] = notification.CreatedAt });
    }

    public List<Notification> GetNotifications(Guid userId)
    {
        lock (_notifications)
            return _notifications.Where(x => x.UserId == userId).OrderByDescending(x => x.Id).ToList();
    }

    public void MarkNotificationsRead(Guid userId)
    {
        lock (_notifications)
            foreach (var notification in _notifications.Where(x => x.UserId == userId))
                notification.IsRead = true;
    }
}
