/*
 * Lets the user paste several lines of text into a dialog and adds them as templates to the
 * business object supplied through Content. The render tree shows a text area bound to the Text
 * field, plus confirm and cancel buttons. Confirm asks the injected AI service for the text's
 * language, passes the split lines with the resulting culture to Content.Business, and then closes
 * the dialog. Cancel dismisses the dialog instead. The Adding flag disables the text area and puts
 * the confirm button into its loading state while that work runs.
 */
using Norvilio.MatrixFramework;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Norvilio.Autorun.Components.Business;

public partial class TextTemplateImportDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the surrounding dialog host; Confirm closes through it and Cancel cancels
    /// through it.
    /// </summary>
    [CascadingParameter]
    public IDialogInstance? DialogInstance { get; set; }
    
    /// <summary>
    /// Confirm reads both Business and TemplateType from this and dereferences it with !, so it
    /// must be set before the confirm button is clicked.
    /// </summary>
    [Parameter]
    public TextTemplateDialogOptions? Content { get; set; }
    
    private Task Cancel()
    {
        return DialogInstance.CancelAsync();
    }
    
    /// <summary>
    /// Bound two-way to the text area, and updated on each keystroke because Immediate is set.
    /// </summary>
    private string? Text;

    /// <summary>
    /// Adds one template per non-blank line, in the language the AI detects in the text.
    /// </summary>
    private async Task Confirm()
    {
        // Set before the awaits so the next render shows the busy state during language detection
        // and saving.
        Adding = true;
        var lang = (await AI.LanguageDetectAsync(new LanguageDetectRequest { Text = Text })).Value;
        // Splitting only on '\n' keeps any '\r' at line ends. A null or empty detection result
        // falls back to "en-US"; any other value, such as "zh-CN", is passed to GetCulture
        // unchanged.
        await Content!.Business.AddTextTemplatesAsync(Content.TemplateType, Text!.Split('\n'), LocaleLanguage.GetCulture(string.IsNullOrEmpty(lang) ? "en-US" : lang));
        // The dialog closes only after the templates have been added.
        await DialogInstance!.CloseAsync();
    }
    
    private bool Adding;
    
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private Norvilio.AI.IAIService AI { get; set; } = null!;
    [Inject]
    private MatrixState State { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;
    
    /// <summary>
    /// The integer arguments are the sequence numbers Blazor uses to diff renders; each call site
    /// needs its own fixed number, in increasing order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<FluentDialogBody>(0);
        __builder.AddAttribute(1, "ChildContent", 
            (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<FluentTextArea>(2);
                __builder2.AddComponentParameter(3, "Class", "w-full");
                __builder2.AddComponentParameter(4, "Placeholder", "导入多条话术，每行一条");
                __builder2.AddComponentParameter(5, "Disabled", new bool?(Adding));
                __builder2.AddComponentParameter(6, "Autofocus", true);
                __builder2.AddComponentParameter(7, "Immediate", true);
                __builder2.AddComponentParameter(8, "Height", "315px");
                __builder2.AddComponentParameter(9, "Appearance", new Microsoft.FluentUI.AspNetCore.Components.TextAreaAppearance?(Microsoft.FluentUI.AspNetCore.Components.TextAreaAppearance.FilledDarker));
                __builder2.AddComponentParameter(10, "Value", Text);
                // The callback belongs to this component, so each new value triggers a re-render,
                // and the confirm button's Disabled state follows the text.
                __builder2.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>((object) this, EventCallback.Factory.CreateInferred<string>((object) this, (Action<string>) ((__value) => this.Text = __value), this.Text)));
                __builder2.AddComponentParameter(12, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>) (() => this.Text));
                __builder2.CloseComponent();
            }
        ));
        __builder.AddAttribute(13, "ActionTemplate",
            new RenderFragment((__builder2) =>
            {
                __builder2.OpenComponent<FluentButton>(14);
                __builder2.AddComponentParameter(15, "Appearance", new ButtonAppearance?(ButtonAppearance.Primary));
                __builder2.AddComponentParameter(16, "Class", "w-20");
                // The button stays disabled while the text is empty or whitespace, so Confirm can
                // only be clicked once Text has visible content.
                __builder2.AddComponentParameter(17, "Disabled", string.IsNullOrWhiteSpace(Text));
                __builder2.AddComponentParameter(18, "Loading", Adding);
                __builder2.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>((object) this, Confirm));
                __builder2.AddAttribute(20, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(21, Localizer["action.confirm"]);
                }));
                __builder2.CloseComponent();
                // Whitespace markup placed between the two buttons.
                __builder2.AddMarkupContent(22, "\r\n\r\n        ");
                __builder2.OpenComponent<FluentButton>(23);
                __builder2.AddComponentParameter(24, "Class", "w-20");
                __builder2.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>((object) this, Cancel));
                __builder2.AddAttribute(26, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(27, Localizer["action.cancel"]);
                }));
                __builder2.CloseComponent();
            })
        );
        __builder.CloseComponent();

    }
}
