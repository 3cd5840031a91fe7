/*
 * Holds an authentication state task that outside code replaces, starting from a shared anonymous
 * state, and raises the change notification on each replacement.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace Norvilio.Identity.Components.Client.Internal;

internal class SetableAuthenticationStateProvider : AuthenticationStateProvider
{
  public override Task<AuthenticationState> GetAuthenticationStateAsync()
  {
    return _authenticationStateTask;
  }

  public void SetAuthenticationState(Task<AuthenticationState> authenticationStateTask)
  {
    // Rejecting null keeps GetAuthenticationStateAsync from ever returning a null task.
    _authenticationStateTask = authenticationStateTask ?? throw new ArgumentNullException(nameof(authenticationStateTask));
    NotifyAuthenticationStateChanged(_authenticationStateTask);
  }

  private Task<AuthenticationState> _authenticationStateTask = DefaultAuthenticationStateTask;
  /// <summary>
  /// A ClaimsIdentity built without an authentication type is unauthenticated, so this default
  /// stands for an anonymous user.
  /// </summary>
  public static readonly AuthenticationState DefaultAuthenticationState = new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
  public static readonly Task<AuthenticationState> DefaultAuthenticationStateTask = Task.FromResult(DefaultAuthenticationState);
}
