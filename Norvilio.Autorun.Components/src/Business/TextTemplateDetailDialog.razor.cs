/*
 * Shows a dialog that lists a text template's translations and adds new ones. From the dialog the
 * user can delete a translation, mark one as the default, or add one in a language that has none
 * yet. The user types text, can have the AI service translate it into the picked language, and
 * Apply copies that result into the text box before Add stores it. Lang, Text and Result are
 * shared by the handlers and the render fragments: ReloadLanguages picks Lang, Translate fills
 * Result, Apply moves it into Text, and Add clears both. The render tree is built by hand and
 * hands the body and the action bar to FluentDialogBody as two separate fragments.
 */
using System.Globalization;
using System.Linq.Expressions;
using Norvilio.AI;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Business;

public partial class TextTemplateDetailDialog : ComponentBase, IDisposable
{
    [CascadingParameter] public IDialogInstance? DialogInstance { get; set; }

    [Parameter] public TextTemplate Content { get; set; } = null!;

    /// <summary>
    /// Holds the common languages that have no translation yet, matched by LCID; it is used only to
    /// pick the starting Lang.
    /// </summary>
    List<CultureInfo> Languages = [];
    string? Text;
    string? Result;

    /// <summary>
    /// Holds the culture name of the picked target language, shared by the select, Translate and
    /// Add.
    /// </summary>
    string Lang = "en-US";

    /// <summary>
    /// Drives the live "n / 2000" counter and counts zero when the box is empty or null.
    /// </summary>
    int Count => Text?.Length ?? 0;

    /// <summary>
    /// Stays true while AddTranslationAsync is pending, so the text area is disabled during the
    /// save.
    /// </summary>
    bool Adding;
    bool IsProcessing = false;

    /// <summary>
    /// Holds the token of the latest translation request so that a newer request or Dispose can
    /// cancel it.
    /// </summary>
    CancellationTokenSource? _cts;

    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] IAIService AI { get; set; } = null!;
    [Inject] MatrixState State { get; set; } = null!;
    [Inject] IStringLocalizer Localizer { get; set; } = null!;

    protected override void OnInitialized()
    {
        ReloadLanguages();
    }

    /// <summary>
    /// Called on start and after each add, so that Lang moves off a language that now has a
    /// translation.
    /// </summary>
    void ReloadLanguages()
    {
        Languages = LocaleLanguage.CommonLanguages
            .Where(lang => !Content.Translations.Any(x => x.Language.LCID == lang.LCID))
            .ToList();

        // If every common language already has a translation, Lang keeps its previous value.
        if (Languages.Count > 0)
            Lang = Languages.First().Name;
    }

    /// <summary>
    /// Clearing Result hides the result panel, because RenderBody shows it only when Result is not
    /// null.
    /// </summary>
    void Apply()
    {
        Text = Result;
        Result = null;
    }

    /// <summary>
    /// The Translate button is disabled for blank Text, which is why Text is dereferenced with the
    /// null-forgiving operator.
    /// </summary>
    async Task Translate()
    {
        // Cancels any earlier request still running before starting a new one, so only the latest
        // call holds a live token.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        IsProcessing = true;
        try
        {
            Result = (await AI.TranslateAsync(new TranslateRequest { Text = Text!, Lang = Lang }, _cts.Token)).Value;
        }
        finally
        {
            // Runs even when the call throws, so the button's loading state always ends.
            IsProcessing = false;
        }
    }

    /// <summary>
    /// The EventCallback rerenders the dialog once the task finishes, so the list drops the deleted
    /// entry.
    /// </summary>
    Task Delete(TextTemplateTranslation translation) => Content.DeleteTranslationAsync(translation);

    /// <summary>
    /// Adds the text as the version in the picked language and clears the box for the next one.
    /// </summary>
    async Task Add()
    {
        Adding = true;
        // GetCultureInfo throws for a culture name it does not know, and the trimmed text is what
        // gets stored.
        await Content.AddTranslationAsync(CultureInfo.GetCultureInfo(Lang), Text!.Trim());
        Adding = false;
        Text = null;
        Result = null;
        // For example, with untranslated languages A, B and C and A just added, Lang becomes B.
        ReloadLanguages();
    }

    Task SetDefault(TextTemplateTranslation template)
    {
        return template.SetDefaultAsync();
    }

    /// <summary>
    /// Cancels a translation that is still pending when the dialog closes.
    /// </summary>
    public void Dispose()
    {
        _cts?.Cancel();
    }

    /// <summary>
    /// Both fragments render from the same fields, so a single state change refreshes both the body
    /// and the actions.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderBody);
        builder.AddAttribute(64, "ActionTemplate", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers are fixed per call site, including inside the loop, so Blazor's diff can
    /// match frames between renders.
    /// </summary>
    void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col gap-6");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex flex-col gap-2 max-h-80 h-full scroll-container");
        for (var i = 0; i < Content.Translations.Count; i++)
        {
            var translation = Content.Translations[i];

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "flex flex-col gap-1");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "flex items-center w-full");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "text-sm text-text select-text");
            builder.AddContent(12, translation.Language.DisplayName);
            builder.CloseElement();

            // The badge and the set-default button are mutually exclusive, so each row shows
            // exactly one of the two.
            if (translation.IsDefault)
                builder.AddMarkupContent(13, "<div class=\"rounded-full text-[13px] bg-gray-200 text-gray-800 py-1 px-3\">默认</div>");

            builder.OpenComponent<FluentSpacer>(14);
            builder.CloseComponent();

            if (!translation.IsDefault)
            {
                builder.OpenComponent<FluentButton>(15);
                builder.AddComponentParameter(16, "Class", "text-[13px]");
                builder.AddComponentParameter(17, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
                builder.AddComponentParameter(18, "IconStart", (Icon)new Icons.Regular.Size20.ArrowReset());
                // Captures the loop's translation object, so each button acts on its own row.
                builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDefault(translation)));
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(21, "设为默认")));
                builder.CloseComponent();
            }

            builder.OpenComponent<FluentButton>(22);
            builder.AddComponentParameter(23, "Class", "text-[13px]");
            builder.AddComponentParameter(24, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
            builder.AddComponentParameter(25, "IconStart", (Icon)new Icons.Regular.Size16.Delete());
            builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(translation)));
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(28, "删除")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "w-full min-w-0 text-sm text-muted whitespace-pre-line break-all select-text");
            builder.AddContent(32, translation.Text);
            builder.CloseElement();

            builder.CloseElement();

            // A divider follows every row, the last one included.
            builder.AddMarkupContent(33, "<div class=\"w-full border-t-1 border-gray-200\"></div>");
        }
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "flex flex-col");

        builder.OpenElement(37, "div");
        builder.OpenComponent<FluentTextArea>(38);
        builder.AddComponentParameter(39, "Class", "w-full");
        builder.AddComponentParameter(40, "Placeholder", "填写新的话术语种");
        builder.AddComponentParameter(41, "Disabled", (bool?)Adding);
        builder.AddComponentParameter(42, "Autofocus", true);
        // Immediate pushes each keystroke into Text, which keeps Count and the buttons' disabled
        // states current while typing.
        builder.AddComponentParameter(43, "Immediate", true);
        builder.AddComponentParameter(44, "MaxLength", (int?)2000);
        builder.AddComponentParameter(45, "Height", "63px");
        builder.AddComponentParameter(46, "Appearance", (TextAreaAppearance?)TextAreaAppearance.FilledDarker);
        builder.AddComponentParameter(47, "Value", Text);
        builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Text = value));
        // ValueExpression is needed alongside Value and ValueChanged so the component can identify
        // the bound field.
        builder.AddComponentParameter(49, "ValueExpression", (Expression<Func<string>>)(() => Text!));
        builder.CloseComponent();

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "text-[13px] w-full flex justify-end text-muted");
        builder.AddContent(53, $"{Count} / 2000");
        builder.CloseElement();
        builder.CloseElement();

        // An empty but non-null Result still shows the panel, while the Apply button stays
        // disabled for it.
        if (Result != null)
        {
            builder.AddMarkupContent(54, "<div class=\"border-t-1 my-3 border-gray-200\"></div>");

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "w-full flex mb-3 flex-col min-h-10");

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "text-sm text-text break-all whitespace-pre-line scroll-container max-h-40");
            builder.AddContent(59, Result);
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "text-[13px] w-full flex justify-end text-muted");
            // Reuses the same 2000-character scale as the input, so the user can see whether a
            // translation exceeds the box's limit.
            builder.AddContent(63, $"{Result.Length} / 2000");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the language select, Translate and Apply on the left and Add on the right,
    /// separated by a spacer.
    /// </summary>
    void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "flex items-center w-full gap-3");

        builder.OpenComponent<FluentSelect<CultureInfo, string>>(67);
        // The select is made anew when the translations change: its options take their selection
        // only when made, so the old select would go on showing another language than Lang.
        builder.SetKey(Content.Translations.Count);
        builder.AddComponentParameter(68, "Appearance", (ListAppearance?)ListAppearance.Outline);
        builder.AddComponentParameter(69, "Height", "400px");
        // Maps a culture to its name, the same string form used by Lang and by each option's
        // value.
        builder.AddComponentParameter(70, "OptionValue", (Func<CultureInfo, string>)(c => c.Name));
        builder.AddComponentParameter(71, "Value", Lang);
        builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Lang = value));
        builder.AddComponentParameter(73, "ValueExpression", (Expression<Func<string>>)(() => Lang));
        builder.AddAttribute(74, "ChildContent", (RenderFragment)(options =>
        {
            // Applies the same LCID filter as ReloadLanguages, so the options shown match the
            // languages Lang can be set to.
            foreach (var lang in LocaleLanguage.CommonLanguages)
            {
                if (Content.Translations.Any(x => x.Language.LCID == lang.LCID))
                    continue;

                options.OpenComponent<FluentOption<string>>(75);
                options.AddComponentParameter(76, "Value", lang.Name);
                options.AddAttribute(77, "ChildContent", (RenderFragment)(label => label.AddContent(78, lang.DisplayName)));
                options.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(80);
        builder.AddComponentParameter(81, "Appearance", (ButtonAppearance?)ButtonAppearance.Outline);
        builder.AddComponentParameter(82, "Class", "w-20");
        // Shows the spinner for the whole time a translation request is in flight.
        builder.AddComponentParameter(83, "Loading", IsProcessing);
        builder.AddComponentParameter(84, "Disabled", string.IsNullOrWhiteSpace(Text));
        builder.AddComponentParameter(85, "IconStart", (Icon)new Icons.Regular.Size20.Translate());
        builder.AddComponentParameter(86, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Translate));
        builder.AddAttribute(87, "ChildContent", (RenderFragment)(label => label.AddContent(88, Localizer["action.translate"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(90);
        builder.AddComponentParameter(91, "Appearance", (ButtonAppearance?)ButtonAppearance.Outline);
        builder.AddComponentParameter(92, "Class", "w-20");
        // Apply is blocked while a new translation is pending, so an older Result cannot be
        // applied mid-request.
        builder.AddComponentParameter(93, "Disabled", IsProcessing || string.IsNullOrWhiteSpace(Result));
        builder.AddComponentParameter(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Apply));
        builder.AddAttribute(95, "ChildContent", (RenderFragment)(label => label.AddContent(96, Localizer["action.apply"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<FluentSpacer>(98);
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(100);
        builder.AddComponentParameter(101, "Appearance", (ButtonAppearance?)ButtonAppearance.Outline);
        builder.AddComponentParameter(102, "Class", "w-20");
        // Add needs both a language and non-blank text, and it waits for any running translation
        // to finish.
        builder.AddComponentParameter(103, "Disabled", IsProcessing || string.IsNullOrWhiteSpace(Lang) || string.IsNullOrWhiteSpace(Text));
        builder.AddComponentParameter(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
        builder.AddAttribute(105, "ChildContent", (RenderFragment)(label => label.AddContent(106, Localizer["action.add"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
