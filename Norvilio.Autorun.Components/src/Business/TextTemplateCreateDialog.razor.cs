/*
 * Code-behind for a dialog where the user types template text, can have the AI service translate
 * it into a chosen language, copies that translation back with Apply, and then saves it as a text
 * template before closing. Translate writes only to Result and Apply copies it into Text, so
 * Confirm can compare the two to tell whether the text is the applied translation.
 */
using Norvilio.AI;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Business;

public partial class TextTemplateCreateDialog : IDisposable
{
    [CascadingParameter] public IDialogInstance? DialogInstance { get; set; }
    [Inject] IDialogService? DialogService { get; set; }
    [Inject] IAIService? AI { get; set; }
    [Inject] MatrixState? State { get; set; }
    [Inject] IStringLocalizer? Localizer { get; set; }
    [Parameter] public TextTemplateDialogOptions? Content { get; set; }

    string? Text = default!;
    string? Result = default!;
    string Lang = "en-US";

    bool Adding = false;

    bool IsProcessing;
    CancellationTokenSource? _cts;
    int Count
    {
        // Character count of the text, which is 0 while Text is null.
        get { return Text?.Length ?? 0; }
    }
    void Apply()
    {
        Text = Result;
    }

    async Task Translate()
    {
        // Cancels any translation still running before a new one starts; Dispose cancels the same
        // source when the dialog is disposed.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        IsProcessing = true;
        try
        {
            Result = (await AI!.TranslateAsync(new TranslateRequest { Text = Text!, Lang = Lang }, _cts.Token)).Value;
        }
        finally
        {
            // The finally block clears the busy flag even when the call throws or is cancelled.
            IsProcessing = false;
        }
    }

    /// <summary>
    /// Adds a template of the dialog's type with the text as its default version, in the picked
    /// language when the text is the applied translation, else in the language the AI detects.
    /// </summary>
    async Task Confirm()
    {
        Adding = true;
        var lang = Text == Result ? Lang : (await AI!.LanguageDetectAsync(new LanguageDetectRequest { Text = Text })).Value;
        // Falls back to the picked language when detection returns null or empty; for example, a
        // detected "" with Lang "en-US" uses "en-US".
        await Content!.Business.AddTextTemplateAsync(Content.TemplateType, Text!.Trim(), LocaleLanguage.GetCulture(string.IsNullOrEmpty(lang) ? Lang : lang));
        await DialogInstance!.CloseAsync();
    }

    Task Cancel() => DialogInstance!.CancelAsync();
    public void Dispose()
    {
        _cts?.Cancel();
    }
}
