using Microsoft.AspNetCore.Components;
using Welrevel.Extensions.Exceptions;

namespace Norvilio.Identity.Components.Client;

/// <summary>
/// The sign-in screen: password or verification-code sign-in, and sign-up (<see cref="SignUpForm"/>).
/// </summary>
public partial class AuthView : ComponentBase
{
    private enum AuthViewMode
    {
        Password,
        Code,
        SignUp,
    }

    [Parameter]
    public string? ReturnUrl { get; set; }

    [Inject] private AuthState AuthState { get; set; } = default!;
    [Inject] private IDeviceInfoProvider DeviceInfoProvider { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    private AuthViewMode Mode;
    private AuthTokenRequest Model = new();
    private string? Error;
    private bool Loading;

    protected override async Task OnInitializedAsync()
    {
        Model.UserName = AuthState.Credentials?.UserName;
        // The device id and info go with every sign-in.
        AuthState.Device ??= await DeviceInfoProvider.GetDeviceInfoAsync();
        AuthState.OnSignedIn += OnSignedIn;
    }

    private void OnSignedIn()
    {
        AuthState.OnSignedIn -= OnSignedIn;
        InvokeAsync(() => Navigation.NavigateTo(ReturnUrl ?? "/"));
    }

    private void SetMode(AuthViewMode mode)
    {
        Mode = mode;
        Model.Password = null;
        Error = null;
    }

    private async Task Submit()
    {
        Loading = true;
        Error = null;
        try
        {
            Model.GrantType = Mode == AuthViewMode.Code ? AuthGrantTypes.VCode : AuthGrantTypes.Password;
            await AuthState.SignInAsync(Model, ReturnUrl);
        }
        catch (Exception ex) when (ex is InvalidOperationException or ApiException or HttpRequestException)
        {
            Error = ex.Message;
        }
        finally
        {
            Loading = false;
        }
    }

    private async Task SendCode()
    {
        Error = null;
        try
        {
            await AuthState.SendVerificationCodeAsync(Model.UserName, VerificationCodeType.SignIn);
        }
        catch (Exception ex) when (ex is InvalidOperationException or ApiException or HttpRequestException)
        {
            Error = ex.Message;
        }
    }
}
