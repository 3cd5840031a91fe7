/*
 * Shows a dialog where the user types search terms for an Autoflow, picks a language, and then
 * confirms or cancels. The opener passes the flow and term type through Content, and the cascaded
 * DialogInstance closes or cancels the dialog. Text and Lang are bound both ways to the text area
 * and the language select. Confirm splits Text into terms, hands them to the flow with Lang, and
 * then closes. While the terms are saved, IsProcessing locks the text area and shows the confirm
 * button as loading.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Flow.Settings;

public partial class SearchTermCreateDialog : ComponentBase
{
    /// <summary>
    /// Options object the opener supplies as the dialog's Content; both members are required, so it
    /// can't be built without a flow and a term type.
    /// </summary>
    public class SearchTermCreateDialogOptions
    {
        [Parameter] public required Autoflow Flow { get; set; }
        [Parameter] public required SearchTermType TermType { get; set; }
    }

    /// <summary>
    /// Supplied by the surrounding dialog host; Confirm closes through it and the close button
    /// cancels through it.
    /// </summary>
    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;
    [Parameter] public SearchTermCreateDialogOptions Content { get; set; } = null!;

    private Task Cancel() => DialogInstance.CancelAsync();

    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] MatrixState State { get; set; } = null!;
    [Inject] IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Raw text of the text area, null until the user types.
    /// </summary>
    private string? Text;
    /// <summary>
    /// Name of the culture chosen in the select, passed as is to AddSearchTermsAsync; it stays null
    /// if no language is picked.
    /// </summary>
    private string? Lang;

    private bool IsProcessing;

    /// <summary>
    /// Adds the terms of the text, one a line or between commas, in the chosen language, and closes.
    /// </summary>
    private async Task Confirm()
    {
        IsProcessing = true;
        // Text can't be null here because the confirm button stays disabled while Text is null or
        // whitespace. Both line-break characters, the ASCII comma and the full-width comma all
        // separate terms. Entries are trimmed and then blank ones are dropped, so "a, b\r\n\r\nc，d
        // ," yields a, b, c and d.
        var terms = Text!.Split(['\n', '\r', ',', '，'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Awaited before closing, so the dialog stays open, with IsProcessing shown, until the
        // flow has taken the terms.
        await Content.Flow.AddSearchTermsAsync(Content.TermType, terms, Lang);
        await DialogInstance.CloseAsync();
    }
}

partial class SearchTermCreateDialog
{
    /// <summary>
    /// The body holds the term text area; the action area holds the language select on one side and
    /// the confirm and close buttons on the other.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentDialogBody>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(2, "div");
            __builder2.AddAttribute(3, "class", "flex flex-col gap-3");
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "w-full");
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentTextArea>(6);
            __builder2.AddComponentParameter(7, "Class", "w-full");
            __builder2.AddComponentParameter(8, "Placeholder", "输入关键词，多个关键词使用换行或逗号分隔，单流程仅支持最多400个关键词，超出部分系统自动丢弃");
            // Locked while Confirm is saving, so the text can't change mid-save.
            __builder2.AddComponentParameter(9, "Disabled", 
                        IsProcessing
            );
            __builder2.AddComponentParameter(10, "Autofocus", 
                             true
            );
            // Immediate makes the text area update Text on each input rather than only on change,
            // so the confirm button's enabled state follows the typing.
            __builder2.AddComponentParameter(11, "Immediate", 
                              true
            );
            __builder2.AddComponentParameter(12, "MaxLength", 
                                100000
            );
            __builder2.AddComponentParameter(13, "Height", "105px");
            __builder2.AddComponentParameter(14, "Appearance", 
                           TextAreaAppearance.Outline
            );
            __builder2.AddComponentParameter(15, "Value", 
                  Text
            );
            // Two-way binding: edits write straight into Text, which Confirm reads and the confirm
            // button checks.
            __builder2.AddComponentParameter(16, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Text = __value, Text)));
            __builder2.AddComponentParameter(17, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string?>>)(() => Text));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(18, "ActionTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(19, "div");
            __builder2.AddAttribute(20, "class", "flex w-full items-center justify-between");
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentSelect<System.Globalization.CultureInfo, System.String>>(21);
            __builder2.AddComponentParameter(22, "Appearance", 
                           ListAppearance.FilledDarker
            );
            __builder2.AddComponentParameter(23, "Height", "400px");
            __builder2.AddComponentParameter(24, "Placeholder", "选择语言");
            // Each culture is keyed by its Name, the same string the options below carry as their
            // value and that ends up in Lang.
            __builder2.AddComponentParameter(25, "OptionValue", new System.Func<System.Globalization.CultureInfo, System.String>((x) => x.Name));
            __builder2.AddComponentParameter(26, "Value", 
                  Lang
            );
            __builder2.AddComponentParameter(27, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lang = __value, Lang)));
            __builder2.AddComponentParameter(28, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string?>>)(() => Lang));
            __builder2.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                     // One option for each entry of LocaleLanguage.CommonLanguages, showing its
                     // DisplayName and carrying its Name.
                     foreach (var lang in LocaleLanguage.CommonLanguages)
                    {
                __builder3.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentOption<System.String>>(30);
                __builder3.AddComponentParameter(31, "Value", 
                                     lang.Name
                );
                __builder3.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(33, 
                                 lang.DisplayName
                    );
                }
                ));
                __builder3.CloseComponent();
                    }
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(34, "\r\n            ");
            __builder2.OpenElement(35, "div");
            __builder2.AddAttribute(36, "class", "flex flex-row gap-3");
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentButton>(37);
            __builder2.AddComponentParameter(38, "Appearance", 
                           ButtonAppearance.Primary
            );
            __builder2.AddComponentParameter(39, "Class", "w-20");
            // Keeps Confirm from running on empty or whitespace-only input, which is what lets it
            // use Text without a null check.
            __builder2.AddComponentParameter(40, "Disabled", 
                           string.IsNullOrWhiteSpace(Text)
            );
            // Shows progress from the moment Confirm sets IsProcessing until the dialog closes.
            __builder2.AddComponentParameter(41, "Loading", 
                         IsProcessing
            );
            __builder2.AddComponentParameter(42, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                 Confirm
            ));
            __builder2.AddAttribute(43, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddContent(44, 
                                  Localizer["action.confirm"]
                );
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(45, "\r\n\r\n                ");
            __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentButton>(46);
            __builder2.AddComponentParameter(47, "Appearance", 
                           ButtonAppearance.Default
            );
            __builder2.AddComponentParameter(48, "Class", "w-20");
            // Cancels the dialog instead of closing it as Confirm does, and adds no terms.
            __builder2.AddComponentParameter(49, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                 () => DialogInstance.CancelAsync()
            ));
            __builder2.AddAttribute(50, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddContent(51, 
                                                          Localizer["action.close"]
                );
            }
            ));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
