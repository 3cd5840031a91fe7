/*
 * Runs a sign-up form. The username and verification code are trimmed and checked with AuthRegex
 * as they change, and DisableLogin keeps submit off until both checks pass, a password is entered
 * and the terms are agreed. SendCode asks AuthState to send a sign-up code to the entered
 * username. Submit copies ReturnUrl into the model and passes it to AuthState.SignUpAsync. Three
 * exception types are caught and shown through Error.
 */
using System.Text.Json;
using Norvilio.Components.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Identity.Components.Client;

public partial class SignUpForm : ComponentBase
{
    [Parameter]
    public string? ReturnUrl { get; set; }

    [Inject] private IJSRuntime Js { get; set; } = default!;
    [Inject] private IActionDispatcher Dispatcher { get; set; } = default!;
    [Inject] private AuthState AuthState { get; set; } = default!;

    private AuthSignUpRequest Model = new();

    private string? Error;
    private bool Loading;

    private bool UserNameValid;
    private bool CodeValid;
    private bool Agree;

    private FluentButton? SendButtonRef;

    /// <summary>
    /// Any one failed check disables the button; for example, a valid username and code with a
    /// blank password still gives true.
    /// </summary>
    private bool DisableLogin =>
        Loading ||
        !Agree ||
        !UserNameValid ||
        !CodeValid ||
        string.IsNullOrWhiteSpace(Model.Password);

    private void OpenTerms()
    {
        Dispatcher.Notify(new OpenWindowAction(AuthState.Brand.GetTermsUrl(), Loc["label.terms"], false)
        {
            Action = UrlAction.TermsPrivacy,
            
        });
    }

    private void OpenPrivacy()
    {
        Dispatcher.Notify(new OpenWindowAction(AuthState.Brand.GetPrivacyUrl(), Loc["label.privacy"], false)
        {
            Action = UrlAction.TermsPrivacy
        });
    }

    private async Task Submit()
    {
        // Setting Loading first makes DisableLogin true while the request runs, which blocks a
        // second submit.
        Loading = true;
        Error = null;
        try
        {
            Model.ReturnUrl = ReturnUrl;
            await AuthState.SignUpAsync(Model);
        }
        catch (Exception ex) when (ex is InvalidOperationException or Welrevel.Extensions.Exceptions.ApiException or HttpRequestException)
        {
            Error = ex.Message;
        }
        finally
        {
            // Loading is reset even when an exception of an uncaught type escapes, so the button
            // can enable again.
            Loading = false;
        }
    }

    private async Task SendCode()
    {
        Error = null;
        try
        {
            await AuthState.SendVerificationCodeAsync(Model.UserName, VerificationCodeType.SignUp);
        }
        catch (Exception ex) when (ex is InvalidOperationException or Welrevel.Extensions.Exceptions.ApiException or HttpRequestException)
        {
            Error = ex.Message;
        }
    }

    private void OnUserNameChanged(string username)
    {
        Model.UserName = username.Trim();
        UserNameValid = AuthRegex.CheckEmailOrChinaPhoneNumber(Model.UserName);
    }

    private void OnCodeChanged(string code)
    {
        // A null code becomes an empty string before validation.
        Model.VerificationCode = code?.Trim() ?? string.Empty;
        CodeValid = AuthRegex.CheckVerificationCode(Model.VerificationCode);
    }
}
