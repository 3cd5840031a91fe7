/*
 * Lets the user edit a translation request's text and target language, sends the request to the AI
 * service, and offers the returned translation as the dialog's result. The text area and the
 * language select write straight into the Content object, so those edits remain in the caller's
 * request whether the dialog is applied or cancelled. Translate cancels any earlier pending call's
 * token, marks the dialog busy and stores the response value in Result. Apply closes the dialog
 * with Result, Cancel closes it without a result, and Dispose cancels the token of any pending
 * call when the dialog goes away.
 */
using Welrevel.Core;
using Norvilio.AI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using System.Globalization;
using System.Linq.Expressions;

namespace Norvilio.Autorun.Components.Shared;

public partial class TranslateDialog : ComponentBase, IDisposable
{
    [Inject]
    private IAIService AI { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; }

    [Parameter]
    public TranslateRequest Content { get; set; }

    /// <summary>
    /// Fills in a target language only when the caller left Lang null. A Chinese UI defaults to
    /// en-US and any other UI defaults to zh-Hans, so the default always points away from the user's
    /// own language. Content must be set, because it is dereferenced here.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Content.Lang == null)
        {
            var ui = CultureInfo.CurrentUICulture.Name;
            // Matches "zh" exactly or any "zh-" culture, so "zh-TW" gives en-US and "fr-FR" gives
            // zh-Hans.
            if (ui == "zh" || ui.StartsWith("zh-"))
            {
                Content.Lang = "en-US";
            }
            else
            {
                Content.Lang = "zh-Hans";
            }
        }
    }

    /// <summary>
    /// IsProcessing drives the Translate button's loading state and disables Apply. _cts belongs to
    /// the most recent Translate call. Result stays null until the first translation returns, and
    /// the result section stays hidden until then.
    /// </summary>
    private bool IsProcessing = false;
    private CancellationTokenSource _cts;
    private string Result;

    private async Task Translate()
    {
        // Cancelling the previous source before replacing it signals any earlier translation still
        // in flight, so after repeated clicks only the latest call's token remains live.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        IsProcessing = true;
        // The finally clears the busy flag even when the service throws. The exception still
        // propagates to the event handler, and Result keeps its previous value.
        try
        {
            Result = (await AI.TranslateAsync(Content, _cts.Token)).Value;
        }
        finally
        {
            IsProcessing = false;
        }
    }

    private Task Apply()
    {
        // Closes the dialog with the translated string as its data. The Apply button is disabled
        // while Result is null, empty or whitespace, so a click through the UI always returns
        // text.
        return DialogInstance.CloseAsync(Result);
    }

    private Task Cancel()
    {
        return DialogInstance.CancelAsync();
    }

    public void Dispose()
    {
        // Signals the latest translation call to stop when the dialog leaves the render tree. If
        // Translate was never called, _cts is null and nothing happens.
        _cts?.Cancel();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddComponentParameter(1, "Style", "min-height:0");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildBody);
        builder.AddAttribute(30, "ActionTemplate", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex flex-col gap-3");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "w-full");
        builder.OpenComponent<FluentTextArea>(7);
        builder.AddComponentParameter(8, "Class", "w-full");
        builder.AddComponentParameter(9, "Appearance", (TextAreaAppearance?)TextAreaAppearance.Outline);
        builder.AddComponentParameter(10, "Height", "105px");
        builder.AddComponentParameter(11, "Required", true);
        builder.AddComponentParameter(12, "Immediate", true);
        builder.AddComponentParameter(13, "Value", Content.Text);
        // Each keystroke goes straight into Content.Text because Immediate is set, and the next
        // render enables or disables the Translate button to match.
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Content.Text = value; }));
        builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => Content.Text));
        builder.CloseComponent();
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "mt-2 text-[13px] w-full flex justify-end text-muted");
        // Counts the characters of the current text and shows 0 when Text is null. The 2000 is
        // only displayed, since this text area sets no MaxLength.
        builder.AddContent(19, $"{Content.Text?.Length ?? 0} / 2000");
        builder.CloseElement();
        builder.CloseElement();

        // The separator and the result panel appear only after a translation has produced a
        // non-null value.
        if (Result != null)
        {
            builder.AddMarkupContent(20, "<div class=\"border-t-1 my-3 border-gray-200\"></div>");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "w-full flex flex-col min-h-10");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "text-sm text-text break-all whitespace-pre-line scroll-container max-h-40");
            builder.AddContent(25, Result);
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "mt-2 text-[13px] w-full flex justify-end text-muted");
            builder.AddContent(29, $"{Result.Length} / 2000");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flex flex-row gap-3 w-full");

        builder.OpenComponent<FluentSelect<CultureInfo, string>>(33);
        builder.AddComponentParameter(34, "Appearance", (ListAppearance?)ListAppearance.FilledLighter);
        builder.AddComponentParameter(35, "Height", "400px");
        // Maps a CultureInfo to its Name. The options below already use culture names as their
        // values, so Content.Lang holds a name such as en-US or zh-Hans.
        builder.AddComponentParameter(36, "OptionValue", new Func<CultureInfo, string>(x => x.Name));
        builder.AddComponentParameter(37, "Value", Content.Lang);
        builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Content.Lang = value; }));
        builder.AddComponentParameter(39, "ValueExpression", (Expression<Func<string>>)(() => Content.Lang));
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(options =>
        {
            foreach (var lang in LocaleLanguage.TopLanguages)
            {
                options.OpenComponent<FluentOption<string>>(41);
                options.AddComponentParameter(42, "Value", lang.Name);
                options.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddContent(44, lang.DisplayName)));
                options.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<FluentSpacer>(46);
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(48);
        builder.AddComponentParameter(49, "Appearance", (ButtonAppearance?)ButtonAppearance.Primary);
        builder.AddComponentParameter(50, "Loading", IsProcessing);
        // Translate is blocked while the text is null, empty or whitespace.
        builder.AddComponentParameter(51, "Disabled", string.IsNullOrWhiteSpace(Content.Text));
        builder.AddComponentParameter(52, "IconStart", (Icon)new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20.Translate());
        builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Translate));
        builder.AddAttribute(54, "ChildContent", (RenderFragment)(text => text.AddContent(55, Localizer["action.translate"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(57);
        builder.AddComponentParameter(58, "Appearance", (ButtonAppearance?)ButtonAppearance.Primary);
        builder.AddComponentParameter(59, "Class", "w-20");
        // Apply stays off while a translation is running and while there is no non-blank result,
        // so it never closes the dialog while a call is pending or with a blank result.
        builder.AddComponentParameter(60, "Disabled", IsProcessing || string.IsNullOrWhiteSpace(Result));
        builder.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Apply));
        builder.AddAttribute(62, "ChildContent", (RenderFragment)(text => text.AddContent(63, Localizer["action.apply"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(65);
        builder.AddComponentParameter(66, "Appearance", (ButtonAppearance?)ButtonAppearance.Default);
        builder.AddComponentParameter(67, "Class", "w-20");
        builder.AddComponentParameter(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(69, "ChildContent", (RenderFragment)(text => text.AddContent(70, Localizer["action.cancel"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
