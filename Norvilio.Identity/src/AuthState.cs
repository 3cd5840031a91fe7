/*
 * Holds the client's sign-in state: whether a user is authenticated, their user, brand, device and
 * credentials, and the current access token and app id. Sign-up, sign-in and restore all end in
 * the private SignInAsync, which gets the user and brand info, stores it and raises the signed-in
 * notifications. Sign-out clears the tokens locally and starts token revocation without waiting
 * for it. Property setters mark the object changed and raise Changed, and AcceptChanges clears
 * those marks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.Identity;
using Microsoft.Extensions.Logging;
using SourceGeneration.ActionDispatcher;
using SourceGeneration.ChangeTracking;

namespace Norvilio.Identity;

[ChangeTracking(true)]
public class AuthState : IChangeTrackingObject<AuthState>, ICascadingChangeTracking, IChangeTracking, INotifyChanged
{
    /// <summary>
    /// Credentials starts as an empty object rather than null, so RestoreAsync reaches its
    /// refresh-token check and returns false. AppId is 0 when the options give none.
    /// </summary>
    public AuthState(
        IdentityClientOptions options,
        AuthClient authClient,
        IActionDispatcher dispatcher,
        ILogger<AuthState> logger)
    {
        _options = options;
        _authClient = authClient;
        _dispatcher = dispatcher;
        _logger = logger;
        _credentials = new AuthCredentials();
        AppId = _options.AppId.GetValueOrDefault();
        __trackers = ImmutableArray<IChangeTracker<AuthState>>.Empty;
    }
    private IdentityClientOptions _options;
    private AuthClient _authClient;
    private IActionDispatcher _dispatcher;
    private ILogger<AuthState> _logger;

    /// <summary>
    /// Trackers made by CreateTracker, which are reset by AcceptChanges.
    /// </summary>
    protected ImmutableArray<IChangeTracker<AuthState>> __trackers;
    /// <summary>
    /// Set when the current Brand reports a change of its own.
    /// </summary>
    protected bool __cascadingChanged;
    /// <summary>
    /// Set by any setter on this object that stores a different value.
    /// </summary>
    protected bool __baseChanged;

    private bool _isAuthenticated;
    public bool IsAuthenticated
    {
        get => _isAuthenticated;
        set
        {
            if (!EqualityComparer<bool>.Default.Equals(_isAuthenticated, value))
            {
                _isAuthenticated = value;
                NotifyChanged();
            }
        }
    }
    private UserInfo? _user;
    public UserInfo? User
    {
        get => _user;
        set
        {
            if (!EqualityComparer<UserInfo>.Default.Equals(_user, value))
            {
                if (value is null)
                {
                    _user = null;
                }
                else
                {
                    _user = value;
                }
                NotifyChanged();
            }
        }
    }
    private BrandInfo? _brand;
    public BrandInfo? Brand
    {
        get => _brand;
        set
        {
            if (!EqualityComparer<BrandInfo>.Default.Equals(_brand, value))
            {
                // The handler is detached from the old brand, so its later changes no longer mark
                // this object changed.
                if (_brand is not null)
                {
                    ((INotifyChanged)_brand).Changed -= NotifyCascadingChanged;
                }

                if (value is null)
                {
                    _brand = null;
                }
                else
                {
                    _brand = value;
                    ((INotifyChanged)_brand).Changed += NotifyCascadingChanged;
                    // A brand that is already changed when assigned makes this object
                    // cascading-changed at once.
                    __cascadingChanged |= ((IChangeTracking)_brand).IsChanged;
                }
                NotifyChanged();
            }
        }
    }

    private AuthCredentials? _credentials;
    public AuthCredentials? Credentials
    {
        get => _credentials;
        set
        {
            if (!EqualityComparer<AuthCredentials>.Default.Equals(_credentials, value))
            {
                if (value is null)
                {
                    _credentials = null;
                }
                else
                {
                    _credentials = value;
                }
                NotifyChanged();
            }
        }
    }
    private DeviceInfo? _device;
    public DeviceInfo? Device
    {
        get => _device;
        set
        {
            if (!EqualityComparer<DeviceInfo>.Default.Equals(_device, value))
            {
                if (value is null)
                {
                    _device = null;
                }
                else
                {
                    _device = value;
                }
                NotifyChanged();
            }
        }
    }
    public string? AccessToken { get; set; }

    public long AppId {get;private set;}

    public event Action? OnSignedIn;
    public event Action? OnSignedOut;

    public Task SendVerificationCodeAsync(string userName, VerificationCodeType type, CancellationToken cancellationToken = default)
    {
        return _authClient.SendVerificationCodeAsync(userName, type, cancellationToken);
    }

    /// <summary>
    /// Signs up, then signs in with the new user name and password.
    /// </summary>
    public async Task SignUpAsync(AuthSignUpRequest request, CancellationToken cancellationToken = default)
    {
        await _authClient.SignUpAsync(request, cancellationToken).ConfigureAwait(false);
        // The new account signs in with a password grant, using the same user name, password and
        // return URL as the sign-up request.
        await SignInAsync(new AuthTokenRequest
        {
            GrantType = AuthGrantTypes.Password,
            UserName = request.UserName,
            Password = request.Password,
        }, request.ReturnUrl, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Signs in with a password or a verification code; the app id and the <see cref="Device"/> go with it.
    /// </summary>
    public async Task SignInAsync(AuthTokenRequest request, string? returnUrl = null, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Signing in");
        // ??= fills only values the caller left null. With no Device, DeviceId and DeviceInfo stay
        // null.
        request.AppId ??= AppId;
        request.DeviceId ??= Device?.Id;
        request.DeviceInfo ??= Device?.Name;
        var credentials = await _authClient.GetAccessTokenAsync(request, cancellationToken).ConfigureAwait(false);
        await SignInAsync(credentials, returnUrl, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Signs in again with the stored <see cref="Credentials"/> (their refresh token).
    /// </summary>
    public async Task<bool> RestoreAsync(CancellationToken cancellationToken = default)
    {
        // Sign-out stores credentials without a refresh token, so a restore right after sign-out
        // returns false here without any network call.
        if (Credentials?.RefreshToken is null)
        {
            return false;
        }
        try
        {
            var credentials = await _authClient.RefreshAccessTokenAsync(Credentials, cancellationToken).ConfigureAwait(false);
            await SignInAsync(credentials, null, cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Failed to restore the sign-in");
            return false;
        }
    }

    private async Task SignInAsync(AuthCredentials credentials, string? returnUrl, CancellationToken cancellationToken)
    {
        // The token is stored before the info fetch, so it holds the new value even if that fetch
        // throws and the rest of the sign-in is skipped.
        AccessToken = credentials.AccessToken;
        var info = await _authClient.GetUserBrandInfoAsync(cancellationToken).ConfigureAwait(false);
        // A null or unreadable token, or an app-id of 0 or less, keeps the AppId from the options
        // or an earlier sign-in.
        if (ParseJwtPayload(credentials.AccessToken!) is { AppId: > 0 } jwt)
        {
            AppId = jwt.AppId;
        }
        Credentials = credentials;
        User = info.User;
        Brand = info.Brand;
        IsAuthenticated = true;
        // The sign-in values are accepted before the notifications, so handlers see the object as
        // unchanged.
        AcceptChanges();
        _logger.LogInformation("Signed in");
        NotifySignedIn(returnUrl);
    }

    public Task SignOutAsync()
    {
        _logger.LogInformation("Siging out");
        // Cleanup credentials
        _ = _authClient.RevokeAccessTokenAsync().ContinueWith(t =>
        {
            if (t.Exception is not null)
            {
                _logger.LogWarning(t.Exception, "Failed to signout");
            }
        }).ConfigureAwait(false);
        AccessToken = null;
        // Only the user name is kept. Tokens are dropped from the stored credentials.
        Credentials = new AuthCredentials { UserName = Credentials?.UserName };
        IsAuthenticated = false;
        AcceptChanges();
        NotifySignedOut();
        _logger.LogInformation("Signed out");
        return Task.CompletedTask;
    }
    public Task<Stream> GetBrandLogoAsync(CancellationToken cancellationToken = default)
    {
        // Needs Brand to have been set by a sign-in first.
        return _authClient.GetBrandLogoStreamAsync(Brand!.Id, cancellationToken);
    }
    private void NotifySignedIn(string? returnUrl)
    {
        // The direct event fires before the dispatcher event.
        OnSignedIn?.Invoke();
        _dispatcher.Notify(new AuthSignedInEvent(returnUrl));
    }
    private void NotifySignedOut()
    {
        OnSignedOut?.Invoke();
        _dispatcher.Notify(AuthSignedOutEvent.Default);
    }

    private class JwtModel
    {
        [JsonPropertyName("jti")]
        public string JwtId { get; set; } = default!;
        [JsonPropertyName("sub")]
        public Guid UserId { get; set; }
        [JsonPropertyName("preferred_username")]
        public string UserName { get; set; } = default!;
        [JsonPropertyName("exp")]
        public long Expiration { get; set; }
        /// <summary>
        /// The app id may be a JSON number or a numeric string, such as 42 or "42".
        /// </summary>
        [JsonPropertyName("app-id")]
        [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
        public long AppId { get; set; }
    }
    /// <summary>
    /// Decodes the payload section of the specified JWT without validating it.
    /// </summary>
    /// <param name="token">The JWT token string.</param>
    /// <returns>The decoded payload, or null if the token is empty or its payload cannot be read.</returns>
    private static JwtModel? ParseJwtPayload(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
            return null;
        var parts = token.Split('.');
        if (parts.Length < 2)
            return null;
        // The second dot-separated part is the payload. This maps the URL-safe Base64 alphabet
        // back to the standard one.
        var b64 = parts[1].Replace('-', '+').Replace('_', '/');
        try
        {
            // Padding rounds the length up to a multiple of 4. For length 10, (4 - 10 % 4) % 4 = 2
            // gives 12; for length 8 the result is 0 and nothing is added.
            var bytes = Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
            return JsonSerializer.Deserialize<JwtModel>(Encoding.UTF8.GetString(bytes).Trim('\''));
        }
        catch { return null; }
    }

    private void __AcceptChanges()
    {
        foreach (var tracker in __trackers)
        {
            ((IChangeTracker)tracker).AcceptChanges();
        }
        // Brand is accepted only when it reported a change, and only then is the cascading flag
        // cleared.
        if (__cascadingChanged)
        {
            ((IChangeTracking?)Brand)?.AcceptChanges();
            __cascadingChanged = false;
        }
        __baseChanged = false;
    }

    public IChangeTracker<AuthState> CreateTracker()
    {
        // The callback removes the tracker from the array. The array is immutable, so a removal
        // while the loop above runs replaces the field but leaves the copy being iterated
        // unchanged.
        var tracker = new ChangeTracker<AuthState>(this, x => __trackers = __trackers.Remove(x));
        __trackers = __trackers.Add(tracker);
        return tracker;
    }

    public event Action? Changed;

    /// <summary>
    /// Changed if either this object's own properties or its brand changed since the last accept.
    /// </summary>
    bool IChangeTracking.IsChanged => __baseChanged || __cascadingChanged;

    bool ICascadingChangeTracking.IsCascadingChanged => __cascadingChanged;

    bool ICascadingChangeTracking.IsBaseChanged => __baseChanged;

    protected void NotifyChanged()
    {
        __baseChanged = true;
        Changed?.Invoke();
    }

    protected void NotifyCascadingChanged()
    {
        __cascadingChanged = true;
        Changed?.Invoke();
    }

    public void AcceptChanges()
    {
        __AcceptChanges();
    }
}
